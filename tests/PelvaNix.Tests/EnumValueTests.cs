/*
 * Each test signs in through LinkTests.SignedIn, fills an input DataSet from a CUtility schema
 * getter or helper, calls one CUtility operation, then reads the stored value back through
 * CUtility or with SQL via TestSession. Every success assertion joins the baton's messages with "
 * | " so a failure shows what the operation reported.
 */
using System.Data;
using System.Linq;
using Wrench_Shared;
using Xunit;
using Link = Wrench_Shared.CEnumerator.Link;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Values that one caller sets and another reads, each through the job that rests on it.</summary>
    public class EnumValueTests
    {
        /// <summary>A link's distribution option is stored as the number the host passes (13: the reference documents).</summary>
        [Fact]
        public void LinkKeepsTheDistributionOptionItWasGiven()
        {
            CUtility oUtility = LinkTests.SignedIn(11000, out CBaton oBaton);
            DataSet oInput = LinkTests.DocumentLinkInput(oUtility, new[] { 1100001 }, 0, 1);
            // The second column carries the option number 13, which the final assertion expects to
            // read back unchanged.
            oInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(1, 13);
            Assert.True(oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));

            DataSet oDetails = null;
            // LINK_ID is read from the input's first INPUT_MAIN row after the create call returns,
            // since oInput was passed by ref.
            Assert.Equal(ReturnCode.Success, oUtility.GetLinkDetails((int)oInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"], ref oDetails));
            // Single throws on zero or several rows, so this also proves exactly one option was
            // stored.
            Assert.Equal(13, System.Convert.ToInt32(oDetails.Tables["LINK_DIST_OPTIONS"].Rows.Cast<DataRow>().Single()["DIST_OPTION"]));
        }

        /// <summary>A user cache of the types CUtility.ManageOldData writes is stored, stored again in place and removed; a type it never writes is refused.</summary>
        [Fact]
        public void CacheTakesTheTypesTheUpgradeWrites()
        {
            CUtility oUtility = LinkTests.SignedIn(69361, out CBaton oBaton);
            foreach ((int, int, string, string) oCache in new[] { (28, 0, "", "G1"), (39, 1, "Inherit Document properties", "1"), (28, 0, "", "G2") })
            {
                DataSet oInput = oUtility.GetSchemaCreateCache();
                // The row takes the tuple's fourth item before its third, so column order differs
                // from tuple order.
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, oCache.Item1, oCache.Item2, oCache.Item4, oCache.Item3);
                Assert.True(oUtility.CreateCache(oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            }
            Assert.Equal("1", oUtility.GetCacheDetails(39, 1, "Inherit Document properties").Tables[0].Rows.Cast<DataRow>().Single()["CACHE_VALUE"]);
            // Type 28 was written twice, first G1 and then G2; a single row holding G2 shows the
            // second write replaced the first rather than adding a row.
            Assert.Equal("G2", TestSession.Query("SELECT CACHE_VALUE FROM CACHE_DETAILS WHERE LOGIN_NAME = {0} AND CACHE_TYPE = 28", "ADMIN").Rows.Cast<DataRow>().Single()[0]);
            DataSet oRemove = oUtility.GetSchemaDeleteCache();
            oRemove.Tables["INPUT_MAIN"].Rows.Add(1, 28, 0, "");
            Assert.True(oUtility.DeleteCache(oRemove) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // A null scalar means no type 28 row remains for ADMIN after the delete.
            Assert.Null(TestSession.Scalar("SELECT CACHE_VALUE FROM CACHE_DETAILS WHERE LOGIN_NAME = {0} AND CACHE_TYPE = 28", "ADMIN"));

            DataSet oUnknown = oUtility.GetSchemaCreateCache();
            // Type 31 is none of the types stored above and is expected to fail with the message
            // checked next.
            oUnknown.Tables["INPUT_MAIN"].Rows.Add(1, 31, 0, "1", "");
            Assert.Equal(ReturnCode.Failure, oUtility.CreateCache(oUnknown));
            Assert.Contains(oBaton.Messages, m => m.Message == "The cache type is not valid.");
        }
    }
}
