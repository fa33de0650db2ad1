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
    }
}
