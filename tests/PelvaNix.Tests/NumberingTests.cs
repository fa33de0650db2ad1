using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using BlockType = Wrench_Shared.CEnumerator.NumberGenerator.BlockType;
using BlockDataType = Wrench_Shared.CEnumerator.NumberGenerator.DataType;

namespace PelvaNix.Tests
{
    /// <summary>Job 11: number blocks, through the CMaster gateway as the host calls it.</summary>
    public class NumberingTests
    {

        private static ProcessResponse CreateBlock(string sToken, BlockMaster oBlock)
        {
            return new GateWay.CMaster().CreateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oBlock } });
        }

        [Fact]
        public void ManualBlockIsCreatedAndReadBackWithItsDetails()
        {
            string sToken = TestSession.Open(9750);
            string sCode = "BLK" + Guid.NewGuid().ToString("N").Substring(0, 8);
            BlockMaster oBlock = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = sCode, BLOCK_DESC = "Discipline code", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 4, DEFAULT_VALUE = "CIV" };
            ProcessResponse oCreated = CreateBlock(sToken, oBlock);
            Assert.True(oBlock.BLOCK_ID.HasValue, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));
            Assert.Equal("Manual", Scalar("SELECT BLOCK_TYPE FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0} AND BLOCK_CODE = {1}", oBlock.BLOCK_ID.ToString(), sCode));

            DataResponse oDetails = new GateWay.CMaster().GetBlockMasterDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "BLOCK_ID", PROPERTY_VALUE = oBlock.BLOCK_ID.ToString() }, new ObjectProperty { PROPERTY = "BlockProperty", PROPERTY_VALUE = 0 } } });
            Assert.True(oDetails.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oDetails.ProcessDetails.SelectMany(d => d.Errors)));
            List<BaseDataType> oRow = Assert.Single(oDetails.DataList["BlockMaster"]);
            Assert.Equal("Discipline code", oRow.First(f => f.FieldName.Equals("BLOCK_DESC", StringComparison.OrdinalIgnoreCase)).Value);
            Assert.Equal("CIV", oRow.First(f => f.FieldName.Equals("DEFAULT_VALUE", StringComparison.OrdinalIgnoreCase)).Value);
            Assert.Equal(7, oDetails.DataList["DateFormats"].Count);
            Assert.Empty(oDetails.DataList["Usage"]);
        }

        [Fact]
        public void BlockWithATakenCodeOrADefaultLongerThanItselfIsRefused()
        {
            string sToken = TestSession.Open(9751);
            string sCode = "BLK" + Guid.NewGuid().ToString("N").Substring(0, 8);
            BlockMaster oFirst = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = sCode, BLOCK_DESC = "Area", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 2 };
            CreateBlock(sToken, oFirst);
            Assert.True(oFirst.BLOCK_ID.HasValue);

            BlockMaster oSecond = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = sCode, BLOCK_DESC = "Area again", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 2, DEFAULT_VALUE = "ABC" };
            ProcessResponse oRefused = CreateBlock(sToken, oSecond);
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            string sErrors = string.Join(" ", oRefused.ProcessDetails[0].Errors);
            Assert.Contains("A block with this code already exists.", sErrors);
            Assert.Contains("The default value is longer than the block.", sErrors);
            Assert.Null(oSecond.BLOCK_ID);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM NGEN_BLOCK_MASTER WHERE BLOCK_CODE = {0}", sCode)));
        }
            [Fact]
        public void BlocksAreListedUpdatedAndRemovedAndAnUnknownBlockIsRefused()
        {
            string sToken = TestSession.Open(18100);
            BlockMaster oFirst = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("BLK"), BLOCK_DESC = "Area", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 3 };
            BlockMaster oSecond = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("BLK"), BLOCK_DESC = "Serial", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 5 };
            AssertSucceeded(CreateBlock(sToken, oFirst));
            AssertSucceeded(CreateBlock(sToken, oSecond));

            DataResponse oList = new GateWay.CMaster().GetBlockMasterList(new DataRequest { Token = sToken });
            List<string> oCodes = oList.DataList["BlockMaster"].Select(r => Convert.ToString(Field(r, "BLOCK_CODE"))).ToList();
            Assert.Contains(oFirst.BLOCK_CODE, oCodes);
            Assert.Contains(oSecond.BLOCK_CODE, oCodes);

            BlockMaster oChange = new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oFirst.BLOCK_ID, BLOCK_CODE = oFirst.BLOCK_CODE, BLOCK_DESC = "Area code", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 4 };
            AssertSucceeded(new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oChange } }));
            Assert.Equal("Area code|4", Scalar("SELECT BLOCK_DESC || '|' || LENGTH FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}", oFirst.BLOCK_ID.ToString()));

            // Removing a block is checked on the masters object type, which the administrator grants at master level.
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle);
            DataSet oGrant = null;
            new CSecurity(ref oAdmin).GetSchemaManageSecurity(CEnumerator.SecurityLevel.Master, ref oGrant);
            oGrant.Tables["INPUT_MAIN"].Rows.Add("1", ((int)CEnumerator.Objects.Masters).ToString());
            oGrant.Tables["INPUT_USERS"].Rows.Add("1", "ADMIN");
            oGrant.Tables["INPUT_SECURITY_DETAILS"].Rows.Add("1", ((int)CEnumerator.Masters.Security.Remove).ToString(), "1");
            Assert.Equal(ReturnCode.Success, new CSecurity(ref oAdmin).ManageSecurity(CEnumerator.SecurityLevel.Master, ref oGrant));
            AssertSucceeded(new GateWay.CMaster().RemoveBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oSecond.BLOCK_ID } } }));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}", oSecond.BLOCK_ID.ToString())));

            ProcessResponse oRefused = new GateWay.CMaster().RemoveBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oSecond.BLOCK_ID } } });
            Assert.Contains("The number block does not exist.", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
        }
    }
}
