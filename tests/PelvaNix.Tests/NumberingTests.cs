/*
 * Exercises the number generator. Block masters go through the CMaster gateway: create, list,
 * update, remove, their value lists and reads by section. Numbering templates, number generation
 * and list values go through CNumberGenerator on a baton signed in from the gateway token,
 * alongside revision series lists and the block-query check IsValidQuery. Templates are made by
 * the public Template helper, which first grants the masters rights the template create asks for,
 * then returns the new TEMPLATE_ID read back by its code. Refusals are checked by the error text
 * in ProcessDetails or the baton's Messages, effects by direct reads through Scalar, and codes
 * come from Unique or a random suffix.
 */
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
    /// <summary>Number blocks, through the CMaster gateway as the host calls it.</summary>
    public class NumberingTests
    {

        /// <summary>
        /// Wraps one block in a BlockMasterRequest. A successful create writes the new BLOCK_ID
        /// back onto the given BlockMaster, which callers test with HasValue or use for later
        /// requests.
        /// </summary>
        private static ProcessResponse CreateBlock(string sToken, BlockMaster oBlock)
        {
            return new GateWay.CMaster().CreateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oBlock } });
        }

        /// <summary>Removing a block and changing a template are checked on the masters object type, which the administrator grants at master level.</summary>
        private static void GrantOnMasters(string sToken, params CEnumerator.Masters.Security[] aeRights)
        {
            // A separate baton is signed in from the token, so the grant is made within that
            // session; bIdle is only the ref flag ManageLogin needs and is not read.
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle);
            GrantOnMasterItem(oAdmin, (int)CEnumerator.Objects.Masters, "ADMIN", aeRights.Select(e => (int)e).ToArray());
        }

        /// <summary>
        /// A one-block template for the module (a number generator object type) made through ManageNumberingTemplate's create, which asks
        /// ALL_OPERATIONS on the masters: every right of the type, granted first.
        /// </summary>
        public static string Template(string sToken, string sCode, string sDesc, object oBlockId, object oStart, object oEnd, object oNext, int iModule = 1)
        {
            // The four rights are granted on every call, so calling Template more than once for
            // one session is harmless to the test.
            GrantOnMasters(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.EDIT, CEnumerator.Masters.Security.VIEW, CEnumerator.Masters.Security.DELETE);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            // The generator works on a baton signed in from the same token, so the rights just
            // granted apply to it.
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);
            DataSet oTemplate = null;
            // The schema call fills oTemplate by ref with empty INPUT_MAIN and INPUT_BLOCK_DETAILS
            // tables, whose rows are then added by position.
            oGenerator.GetSchemaManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Create, ref oTemplate);
            // INPUT_MAIN takes, in order, a process id, the template code, its description and the
            // module.
            oTemplate.Tables["INPUT_MAIN"].Rows.Add(1, sCode, sDesc, iModule);
            // One block row at process id 1: the block, then start and end in the fifth and sixth
            // places, and the next number in the eleventh. The other places are fixed values the
            // tests do not vary.
            oTemplate.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oBlockId, 1, 1, oStart, oEnd, 0, 1, null, null, oNext, null);
            // On failure, the baton's messages explain the refusal.
            Assert.True(oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Create, ref oTemplate) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // The id is read back from NGEN_TEMPLATE_MASTER by the unique code and returned as
            // text, ready for DataSet rows and query parameters.
            return Scalar("SELECT TEMPLATE_ID FROM NGEN_TEMPLATE_MASTER WHERE TEMPLATE_CODE = {0}", sCode).ToString();
        }

        [Fact]
        public void ManualBlockIsCreatedAndReadBackWithItsDetails()
        {
            string sToken = TestSession.Open(9750);
            string sCode = "BLK" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A manual alphanumeric block four long, whose default of three characters fits.
            BlockMaster oBlock = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = sCode, BLOCK_DESC = "Discipline code", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 4, DEFAULT_VALUE = "CIV" };
            ProcessResponse oCreated = CreateBlock(sToken, oBlock);
            Assert.True(oBlock.BLOCK_ID.HasValue, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));
            // The block type is sent as an enum number but stored by name, so the row is checked
            // for the text Manual as well as the code.
            Assert.Equal("Manual", Scalar("SELECT BLOCK_TYPE FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0} AND BLOCK_CODE = {1}", oBlock.BLOCK_ID.ToString(), sCode));

            // The details read is asked for by BLOCK_ID alone, with no BlockProperty, and returns
            // several sections.
            DataResponse oDetails = new GateWay.CMaster().GetBlockMasterDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "BLOCK_ID", PROPERTY_VALUE = oBlock.BLOCK_ID.ToString() } } });
            Assert.True(oDetails.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oDetails.ProcessDetails.SelectMany(d => d.Errors)));
            List<BaseDataType> oRow = Assert.Single(oDetails.DataList["BlockMaster"]);
            Assert.Equal("Discipline code", oRow.First(f => f.FieldName.Equals("BLOCK_DESC", StringComparison.OrdinalIgnoreCase)).Value);
            Assert.Equal("CIV", oRow.First(f => f.FieldName.Equals("DEFAULT_VALUE", StringComparison.OrdinalIgnoreCase)).Value);
            // Even for this manual block the read returns seven DateFormats rows.
            Assert.Equal(7, oDetails.DataList["DateFormats"].Count);
            // Usage is empty because no template uses the new block yet.
            Assert.Empty(oDetails.DataList["Usage"]);
        }

        [Fact]
        public void BlockWithATakenCodeOrADefaultLongerThanItselfIsRefused()
        {
            string sToken = TestSession.Open(9751);
            string sCode = "BLK" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The first block takes the code and has no default.
            BlockMaster oFirst = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = sCode, BLOCK_DESC = "Area", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 2 };
            CreateBlock(sToken, oFirst);
            Assert.True(oFirst.BLOCK_ID.HasValue);

            // The second repeats the code and has a three-character default for a block two long,
            // so two rules are broken at once.
            BlockMaster oSecond = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = sCode, BLOCK_DESC = "Area again", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 2, DEFAULT_VALUE = "ABC" };
            ProcessResponse oRefused = CreateBlock(sToken, oSecond);
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            // Both messages appear in one response, so the create checks every rule before it
            // refuses.
            string sErrors = string.Join(" ", oRefused.ProcessDetails[0].Errors);
            Assert.Contains("A block with this code already exists.", sErrors);
            Assert.Contains("The default value is longer than the block.", sErrors);
            // A refused block gets no BLOCK_ID written back, and the table still holds only the
            // first block with that code.
            Assert.Null(oSecond.BLOCK_ID);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM NGEN_BLOCK_MASTER WHERE BLOCK_CODE = {0}", sCode)));
        }
            [Fact]
        public void BlocksAreListedUpdatedAndRemovedAndAnUnknownBlockIsRefused()
        {
            string sToken = TestSession.Open(18100);
            BlockMaster oFirst = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("BLK"), BLOCK_DESC = "Area", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 3 };
            BlockMaster oSecond = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("BLK"), BLOCK_DESC = "Serial", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 5 };
            // AssertSucceeded fails the test on a response that is not a success.
            AssertSucceeded(CreateBlock(sToken, oFirst));
            AssertSucceeded(CreateBlock(sToken, oSecond));

            DataResponse oList = new GateWay.CMaster().GetBlockMasterList(new DataRequest { Token = sToken });
            List<string> oCodes = oList.DataList["BlockMaster"].Select(r => Convert.ToString(Field(r, "BLOCK_CODE"))).ToList();
            Assert.Contains(oFirst.BLOCK_CODE, oCodes);
            Assert.Contains(oSecond.BLOCK_CODE, oCodes);

            // The update names the block by id, repeats its code and type, and changes the
            // description and a length from 3 to 4.
            BlockMaster oChange = new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oFirst.BLOCK_ID, BLOCK_CODE = oFirst.BLOCK_CODE, BLOCK_DESC = "Area code", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 4 };
            AssertSucceeded(new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oChange } }));
            // Description and length are joined in one query, so a single Scalar compares both:
            // Area code|4.
            Assert.Equal("Area code|4", Scalar("SELECT BLOCK_DESC || '|' || LENGTH FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}", oFirst.BLOCK_ID.ToString()));

            // Removal is checked on the masters object type, so the Remove right is granted first.
            GrantOnMasters(sToken, CEnumerator.Masters.Security.Remove);
            AssertSucceeded(new GateWay.CMaster().RemoveBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oSecond.BLOCK_ID } } }));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}", oSecond.BLOCK_ID.ToString())));
            // The removal is also written to MASTER_OPERATION_LOG under the block's id, with its
            // code inside the text, exactly as the string is built here.
            Assert.Equal("Block Master " + oSecond.BLOCK_CODE + "has been removed", Scalar("SELECT DESCRIPTION FROM MASTER_OPERATION_LOG WHERE MASTER_ID = 44 AND OBJECT_ID = {0}::int", oSecond.BLOCK_ID.ToString()));

            // Removing the same block again is refused because it no longer exists.
            ProcessResponse oRefused = new GateWay.CMaster().RemoveBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oSecond.BLOCK_ID } } });
            Assert.Contains("The number block does not exist.", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
            // A block given without its PROCESS_ID stops the request, with the message of the removal (BLOCK 1).
            oRefused = new GateWay.CMaster().RemoveBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { new BlockMaster { BLOCK_ID = oFirst.BLOCK_ID } } });
            Assert.StartsWith("The number blocks could not be removed: ", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
        }
        /// <summary>
        /// A block's value list (CMaster.ManagePredefinedLov): values are added with the block, one already in the list is refused in any letter
        /// case (the check upper-cases both sides, reading the list by Masters #3@CMaster.ManagePredefinedLov); a removed value is gone and an edited one changed (#1/#2@CMaster.ManagePredefinedLov).
        /// </summary>
        [Fact]
        public void BlockValueListRefusesAValueItHoldsInAnotherCaseAndDropsARemovedOne()
        {
            string sToken = TestSession.Open(73220);
            // Civil and Mech are added with the block itself, both marked New.
            BlockMaster oBlock = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("LOV"), BLOCK_DESC = "Discipline", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 5,
                blockPredefinedLov = new List<BlockPredefinedLov> { new BlockPredefinedLov { LOV_VALUE = "Civil", OPERATION_ID = (int)CEnumerator.PreDefinedOption.New }, new BlockPredefinedLov { LOV_VALUE = "Mech", OPERATION_ID = (int)CEnumerator.PreDefinedOption.New } } };
            AssertSucceeded(CreateBlock(sToken, oBlock));
            // Mech's BLOCK_LOV_ID is kept so it can be deleted by id later.
            string sMech = Scalar("SELECT BLOCK_LOV_ID FROM BLOCK_PREDEFINED_LOV WHERE BLOCK_ID = {0}::int AND LOV_VALUE = 'Mech'", oBlock.BLOCK_ID.ToString()).ToString();

            BlockMaster oChange = new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oBlock.BLOCK_ID, BLOCK_CODE = oBlock.BLOCK_CODE, BLOCK_DESC = "Discipline", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 5,
                blockPredefinedLov = new List<BlockPredefinedLov> { new BlockPredefinedLov { LOV_VALUE = "CIVIL", OPERATION_ID = (int)CEnumerator.PreDefinedOption.New } } };
            ProcessResponse oRefused = new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oChange } });
            Assert.Contains("The value list of the block holds this value already.", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));

            string sCivil = Scalar("SELECT BLOCK_LOV_ID FROM BLOCK_PREDEFINED_LOV WHERE BLOCK_ID = {0}::int AND LOV_VALUE = 'Civil'", oBlock.BLOCK_ID.ToString()).ToString();
            // Editing Civil's entry into mech is refused the same way, because Mech is still in
            // the list.
            oChange.blockPredefinedLov = new List<BlockPredefinedLov> { new BlockPredefinedLov { BLOCK_LOV_ID = int.Parse(sCivil), LOV_VALUE = "mech", OPERATION_ID = (int)CEnumerator.PreDefinedOption.Edit } };
            oRefused = new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oChange } });
            Assert.Contains("The value list of the block holds this value already.", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
            // One request deletes Mech and renames Civil to Elec; with Mech gone nothing clashes.
            oChange.blockPredefinedLov = new List<BlockPredefinedLov> { new BlockPredefinedLov { BLOCK_LOV_ID = int.Parse(sMech), LOV_VALUE = "Mech", OPERATION_ID = (int)CEnumerator.PreDefinedOption.Delete },
                new BlockPredefinedLov { BLOCK_LOV_ID = int.Parse(sCivil), LOV_VALUE = "Elec", OPERATION_ID = (int)CEnumerator.PreDefinedOption.Edit } };
            AssertSucceeded(new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oChange } }));
            // string_agg over the block's values returns only Elec, so exactly one value is left.
            Assert.Equal("Elec", Scalar("SELECT string_agg(LOV_VALUE, ',') FROM BLOCK_PREDEFINED_LOV WHERE BLOCK_ID = {0}::int", oBlock.BLOCK_ID.ToString()));
        }
            [Fact]
        public void TemplateMadeFromAnAutomaticBlockGivesConsecutiveNumbers()
        {
            string sToken = TestSession.Open(18101);
            // An automatic numeric block four long; its numbers come back zero-padded to four
            // digits.
            BlockMaster oBlock = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("SER"), BLOCK_DESC = "Serial", BLOCK_TYPE = (int)BlockType.Autogenerate, DATA_TYPE = (int)BlockDataType.Numeric, LENGTH = 4 };
            AssertSucceeded(CreateBlock(sToken, oBlock));
            // The update checks an automatic block as the create does (Auto/Autogenerate and Number/Numeric were numbered apart): 12 digits are refused.
            BlockMaster oSame = new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oBlock.BLOCK_ID, BLOCK_CODE = oBlock.BLOCK_CODE, BLOCK_DESC = "Serial", BLOCK_TYPE = oBlock.BLOCK_TYPE, DATA_TYPE = oBlock.DATA_TYPE, LENGTH = 12 };
            Assert.Contains("A numeric block can be at most 9 digits long.", string.Join(" ", new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oSame } }).ProcessDetails.SelectMany(d => d.Errors)));
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);

            // The create asks ALL_OPERATIONS on the masters (every right of the type); a second template with its code is refused.
            string sCode = Unique("TPL");
            // A template from 1 to 9999 with the next number 1, so the first numbers given are
            // 0001 and 0002.
            string sTemplateId = Template(sToken, sCode, "Drawing numbers", oBlock.BLOCK_ID, 1, 9999, 1);
            DataSet oTemplate = null;
            // oTemplate is filled with the same code again; this refused DataSet is kept, and its
            // TEMPLATE_CODE is reused by the template change further down.
            oGenerator.GetSchemaManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Create, ref oTemplate);
            oTemplate.Tables["INPUT_MAIN"].Rows.Add(1, sCode, "Drawing numbers", 1);
            oTemplate.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oBlock.BLOCK_ID, 1, 1, 1, 9999, 0, 1, null, null, 1, null);
            Assert.NotEqual(ReturnCode.Success, oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Create, ref oTemplate));
            Assert.Contains(oBaton.Messages, m => m.Message == "A numbering template with this code already exists.");
            DataResponse oList = new GateWay.CMaster().GetNumberingTemplateMasterList(new DataRequest { Token = sToken });
            // The gateway list shows the new template by the id Template returned.
            Assert.Contains(oList.DataList["TemplateList"], r => Convert.ToString(Field(r, "TEMPLATE_ID")) == sTemplateId);
            // A block used by a template is updated with its own type and data type (the check read their stored names as numbers), not with another type.
            oSame.LENGTH = 4;
            AssertSucceeded(new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oSame } }));
            // Changing a used block to Manual is refused.
            oSame.BLOCK_TYPE = (int)BlockType.Manual;
            Assert.Contains("its type cannot be changed", string.Join(" ", new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oSame } }).ProcessDetails.SelectMany(d => d.Errors)));
            DataResponse oDetails = new GateWay.CMaster().GetNumberingTemplateMasterDetails(Request(sToken, ("TEMPLATE_ID", sTemplateId)));
            Assert.Equal(oBlock.BLOCK_ID.ToString(), Convert.ToString(Field(Assert.Single(oDetails.DataList["BlockDetails"]), "BLOCK_ID")));

            List<string> oNumbers = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                // Each number needs a fresh input DataSet, whose INPUT_MAIN row (process id,
                // template id, 0) gets GEN_NO written into it by GenerateNumber.
                DataSet oInput = oGenerator.GetSchemaGenerateNumber();
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, sTemplateId, 0);
                // The block row names the automatic block with no value, so the generator supplies
                // the number.
                oInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oBlock.BLOCK_ID, null);
                Assert.True(oGenerator.GenerateNumber(ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
                oNumbers.Add(oInput.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"].ToString());
            }
            // Starting from next number 1 on a four-long block: 1 becomes 0001, then 2 becomes
            // 0002.
            Assert.Equal(new List<string> { "0001", "0002" }, oNumbers);
            DataSet oNext = oGenerator.GetSchemaNextAutoNumber();
            // The next-number input takes process id, template, block and 0 in one INPUT_MAIN row.
            oNext.Tables["INPUT_MAIN"].Rows.Add(1, sTemplateId, oBlock.BLOCK_ID, 0);
            Assert.True(oGenerator.GetNextAutoNumber(ref oNext) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // 0003 is shown as the next number; the bulk run below starts at 0003 too, so this
            // read does not use the number up.
            Assert.Equal("0003", oNext.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"].ToString());
            // Without its block the request is refused with its message (BIZ 1@CNumberGenerator.UpdateNumberGenerationStatus had no text).
            DataSet oNoBlock = oGenerator.GetSchemaNextAutoNumber();
            // The same row with a null block is refused.
            oNoBlock.Tables["INPUT_MAIN"].Rows.Add(1, sTemplateId, null, 0);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oGenerator.GetNextAutoNumber(ref oNoBlock));
            Assert.Contains(oBaton.Messages, m => m.Message == "The number request is not valid.");
            // A DataSet with no tables is refused with its own message.
            DataSet oNoTables = new DataSet();
            Assert.NotEqual(ReturnCode.Success, oGenerator.GetNextAutoNumber(ref oNoTables));
            Assert.Contains(oBaton.Messages, m => m.Message == "The next number could not be taken: The input has none of the tables it needs.");
            DataSet oBulk = oGenerator.GetSchemaGenerateNumber();
            oBulk.Tables["INPUT_MAIN"].Rows.Add(1, sTemplateId, 0);
            oBulk.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oBlock.BLOCK_ID, null);
            // Three numbers in one call are written to a GENERATED_NUMBERS table: 0003, 0004 and
            // 0005, carrying on from 0002.
            Assert.True(oGenerator.GenerateNumberBulk(ref oBulk, 3) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("0003|0004|0005", string.Join("|", oBulk.Tables["GENERATED_NUMBERS"].Rows.Cast<DataRow>().Select(r => r["GEN_NO"])));
            // A template that has given numbers is not changed; another one is.
            GrantOnMasters(sToken, CEnumerator.Masters.Security.Edit);
            DataSet oChange = null;
            // The update schema is filled in the same way, with the template id before the code
            // and a new description, Renamed.
            oGenerator.GetSchemaManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Update, ref oChange);
            oChange.Tables["INPUT_MAIN"].Rows.Add(1, sTemplateId, oTemplate.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_CODE"], "Renamed", 1);
            oChange.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oBlock.BLOCK_ID, 1, 1, 1, 9999, 0, 1, null, null, 1, null);
            // This template has given numbers, so the change is refused.
            Assert.NotEqual(ReturnCode.Success, oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Update, ref oChange));
            Assert.Contains(oBaton.Messages, m => m.Message == "Numbers have been generated from the numbering template: it cannot be changed.");
            string sOtherCode = Unique("TPL");
            // A second template on the same block has given no numbers, so the same change,
            // pointed at it by id and code, is accepted.
            string sOtherId = Template(sToken, sOtherCode, "Sheet numbers", oBlock.BLOCK_ID, 1, 9999, 1);
            oChange.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] = sOtherId;
            oChange.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_CODE"] = sOtherCode;
            oBaton.Messages.Clear();
            // Messages were cleared first, so the Assert.Empty after the read proves the update
            // added none.
            Assert.True(oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Update, ref oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("Renamed", Scalar("SELECT TEMPLATE_DESC FROM NGEN_TEMPLATE_MASTER WHERE TEMPLATE_ID = {0}", sOtherId));
            Assert.Empty(oBaton.Messages);
            // The template check reads each block's master (NEUTRINO #1): two blocks at one display order are refused.
            oChange.Tables["INPUT_BLOCK_DETAILS"].ImportRow(oChange.Tables["INPUT_BLOCK_DETAILS"].Rows[0]);
            Assert.NotEqual(ReturnCode.Success, oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Update, ref oChange));
            Assert.Contains(oBaton.Messages, m => m.Message == "Two blocks of the numbering template have the same display order.");
            // A null DataSet passed by ref is refused rather than filled in.
            DataSet oNoInput = null;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Update, ref oNoInput));
            Assert.Contains(oBaton.Messages, m => m.Message == "The input is missing or not valid.");

            oBaton.Messages.Clear();
            DataSet oUnknown = oGenerator.GetSchemaGenerateNumber();
            // Template id -5 names no template, and generation is refused with at least one
            // message.
            oUnknown.Tables["INPUT_MAIN"].Rows.Add(1, -5, 0);
            oUnknown.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oBlock.BLOCK_ID, null);
            Assert.NotEqual(ReturnCode.Success, oGenerator.GenerateNumber(ref oUnknown));
            Assert.NotEmpty(oBaton.Messages);

            // The delete takes the template with its blocks and the numbers it gave (NUM_GEN #2001-#2008); one a project uses is refused.
            GrantOnMasters(sToken, CEnumerator.Masters.Security.Remove);
            // Builds a delete input holding only process id and template id, and clears the
            // baton's messages so the asserts after each delete see only its own.
            DataSet Removal(string sId)
            {
                DataSet oRemove = null;
                oGenerator.GetSchemaManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Delete, ref oRemove);
                oRemove.Tables["INPUT_MAIN"].Rows.Add(1, sId);
                oBaton.Messages.Clear();
                return oRemove;
            }
            DataSet oRemoval = Removal(sTemplateId);
            Assert.True(oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Delete, ref oRemoval) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // After the delete the template is gone from both the list and its details.
            Assert.DoesNotContain(new GateWay.CMaster().GetNumberingTemplateMasterList(new DataRequest { Token = sToken }).DataList["TemplateList"], r => Convert.ToString(Field(r, "TEMPLATE_ID")) == sTemplateId);
            Assert.Empty(new GateWay.CMaster().GetNumberingTemplateMasterDetails(Request(sToken, ("TEMPLATE_ID", sTemplateId))).DataList["BlockDetails"]);
            // Both counts are added in one query, so 0 means neither generated numbers nor auto
            // values remain for the template.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT (SELECT COUNT(*) FROM NGEN_NUMBER_DETAILS WHERE TEMPLATE_ID = {0}::int) + (SELECT COUNT(*) FROM NGEN_AUTO_VALUE WHERE TEMPLATE_ID = {0}::int)", sTemplateId)));
            // Signing in with the same number gives an admin baton for making a project.
            CBaton oAdmin = ProjectTests.SignedIn(18101);
            int iOrderId = ProjectTests.CreatedProject(oAdmin, ProjectTests.ProjectNode(18101, oAdmin), Unique("P11"));
            CProjects oProjects = new CProjects(ref oAdmin);
            // ProjectInput fills the project schema for the order, and one ADD_DOC_NUM_TEMPLATE
            // row assigns the second template to the project.
            DataSet oUse = ProjectTests.ProjectInput(oProjects.GetSchemaManageNumberingTemplate(), iOrderId);
            DataRow oRow = oUse.Tables["ADD_DOC_NUM_TEMPLATE"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["DOC_NUM_TEMPLATE_ID"] = sOtherId;
            oUse.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Add(oRow);
            Assert.True(oProjects.ManageNumberingTemplate(oUse) == ReturnCode.Success, string.Join(" | ", oAdmin.Messages));
            oRemoval = Removal(sOtherId);
            // A template a project uses cannot be deleted.
            Assert.NotEqual(ReturnCode.Success, oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Delete, ref oRemoval));
            Assert.Contains(oBaton.Messages, m => m.Message == "The numbering template is used by a project: it cannot be removed.");
        }

        [Fact]
        public void BlockUsedByATemplateIsNotUpdatedWithADefaultLongerThanItself()
        {
            string sToken = TestSession.Open(93201);
            BlockMaster oBlock = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("SER"), BLOCK_DESC = "Serial", BLOCK_TYPE = (int)BlockType.Autogenerate, DATA_TYPE = (int)BlockDataType.Numeric, LENGTH = 4 };
            AssertSucceeded(CreateBlock(sToken, oBlock));
            // The returned id is not needed: the template only puts the block in use.
            Template(sToken, Unique("TPL"), "Sheet numbers", oBlock.BLOCK_ID, 1, 9999, 1);
            // The checks of a block in use refuse the default; the update stops there and the block keeps no default.
            BlockMaster oChange = new BlockMaster { PROCESS_ID = 1, BLOCK_ID = oBlock.BLOCK_ID, BLOCK_CODE = oBlock.BLOCK_CODE, BLOCK_DESC = "Serial", BLOCK_TYPE = oBlock.BLOCK_TYPE, DATA_TYPE = oBlock.DATA_TYPE, LENGTH = 4, DEFAULT_VALUE = "12345" };
            ProcessResponse oRefused = new GateWay.CMaster().UpdateBlockMaster(new BlockMasterRequest { Token = sToken, blockMaster = new List<BlockMaster> { oChange } });
            Assert.NotEqual((int)ReturnCode.Success, oRefused.ProcessDetails[0].ProcessStatus);
            Assert.Contains("The default value is longer than the block.", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
            // The block was made with no default, and DBNull shows the refused update wrote none.
            Assert.Equal(DBNull.Value, Scalar("SELECT DEFAULT_VALUE FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}::int", oBlock.BLOCK_ID.ToString()));
        }

        /// <summary>
        /// A pre-defined block (DATA_TYPE PRE-DEFINED of an automatic block, which no block entry writes) gives its value list in order from the template's
        /// next position (NUCLEUS_BIZLOGIC #1 lists it by BLOCK_LOV_ID), in bulk too, and is refused past the template's end position.
        /// </summary>
        [Fact]
        public void PredefinedBlockGivesItsValuesInOrderUpToItsEnd()
        {
            string sToken = TestSession.Open(73540);
            // The block is created as a manual one with four values, CIV, MEC, ELE and INS, added
            // in that order.
            BlockMaster oBlock = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("PRE"), BLOCK_DESC = "Discipline", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 5,
                blockPredefinedLov = new[] { "CIV", "MEC", "ELE", "INS" }.Select(s => new BlockPredefinedLov { LOV_VALUE = s, OPERATION_ID = (int)CEnumerator.PreDefinedOption.New }).ToList() };
            AssertSucceeded(CreateBlock(sToken, oBlock));
            // The stored type and data type are then set by name straight in the table.
            Scalar("UPDATE NGEN_BLOCK_MASTER SET BLOCK_TYPE = 'Autogenerate', DATA_TYPE = 'PRE-DEFINED' WHERE BLOCK_ID = {0}::int RETURNING BLOCK_ID", oBlock.BLOCK_ID.ToString());
            // Start 1, end 3, next 2: numbering runs over the value positions up to the third.
            string sTemplateId = Template(sToken, Unique("TPL"), "Discipline numbers", oBlock.BLOCK_ID, 1, 3, 2);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);
            DataSet oBulk = oGenerator.GetSchemaGenerateNumber();
            oBulk.Tables["INPUT_MAIN"].Rows.Add(1, sTemplateId, 0);
            oBulk.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oBlock.BLOCK_ID, null);
            // From next position 2, two values give the second and third in list order: MEC and
            // ELE.
            Assert.True(oGenerator.GenerateNumberBulk(ref oBulk, 2) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("MEC|ELE", string.Join("|", oBulk.Tables["GENERATED_NUMBERS"].Rows.Cast<DataRow>().Select(r => r["GEN_NO"])));
            // The next position, 4, lies past end 3, so the request is refused even though INS
            // exists.
            Assert.NotEqual(ReturnCode.Success, oGenerator.GenerateNumberBulk(ref oBulk, 1));
            Assert.Contains(oBaton.Messages, m => m.Message == "The numbers of the block are used up: its end number has been reached.");
        }
            [Fact]
        public void RevisionsAddedToASeriesAreListedAndAnUnknownRevisionIsNotRemoved()
        {
            string sToken = TestSession.Open(18102);
            // The series header is added through the master engine (master 53, REV_SERIES_HDR_MST), as on a fresh installation.
            MasterDataRequest oHeader = new MasterDataRequest { Token = sToken, MasterId = 53, Operation = (int)CEnumerator.Masters.Operations.Add };
            oHeader.InputMasterData.Add(new List<Dictionary<string, object>> { new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "REV_SERIES_NAME", Unique("RS") } } });
            string sSeries = Assert.Single(new GateWay.CMaster().ManageMaster(oHeader).ObjectInfo).ObjectId.ToString();
            // Both items use OPERATION_ID 0, with internal numbers 0 and 1 for external numbers A
            // and B.
            RevisionSeriesListMaster oSeries = new RevisionSeriesListMaster { PROCESS_ID = 1, REV_SERIES_ID = int.Parse(sSeries), revisionSeriesList = new List<RevisionSeriesListItem> {
                new RevisionSeriesListItem { OPERATION_ID = 0, INTERNAL_REV_NO = 0, EXTERNAL_REV_NO = "A" }, new RevisionSeriesListItem { OPERATION_ID = 0, INTERNAL_REV_NO = 1, EXTERNAL_REV_NO = "B" } } };
            AssertSucceeded(new GateWay.CMaster().ManageRevisionSeriesList(new RevisionSeriesListMasterRequest { Token = sToken, revisionSeriesListMaster = new List<RevisionSeriesListMaster> { oSeries } }));

            // Listing the series needs the VIEW right on the masters.
            GrantOnMasters(sToken, CEnumerator.Masters.Security.VIEW);
            DataResponse oList = new GateWay.CMaster().GetRevisonSeriesList(new GetRevisionSeriesListRequest { Token = sToken, REV_SERIES_ID = oSeries.REV_SERIES_ID });
            // Revisions are listed in the order added: A, then B.
            Assert.Equal(new[] { "A", "B" }, oList.DataList["RevisionSeriesList"].Select(r => Convert.ToString(Field(r, "EXTERNAL_REV_NO"))).ToArray());
            // A request without REV_SERIES_ID is refused with this message.
            Assert.Contains("Give the revision series to list.", new GateWay.CMaster().GetRevisonSeriesList(new GetRevisionSeriesListRequest { Token = sToken }).ProcessDetails[0].Errors);

            // OPERATION_ID 2 on internal number 7, which the series does not hold, is refused.
            oSeries.revisionSeriesList = new List<RevisionSeriesListItem> { new RevisionSeriesListItem { OPERATION_ID = 2, INTERNAL_REV_NO = 7, EXTERNAL_REV_NO = "H" } };
            ProcessResponse oRefused = new GateWay.CMaster().ManageRevisionSeriesList(new RevisionSeriesListMasterRequest { Token = sToken, revisionSeriesListMaster = new List<RevisionSeriesListMaster> { oSeries } });
            Assert.Contains("The revision to remove is not in the series.", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
        }

        [Fact]
        public void RevisionWhoseExternalNumberTheSeriesHoldsIsNotAddedAgain()
        {
            string sToken = TestSession.Open(93202);
            MasterDataRequest oHeader = new MasterDataRequest { Token = sToken, MasterId = 53, Operation = (int)CEnumerator.Masters.Operations.Add };
            oHeader.InputMasterData.Add(new List<Dictionary<string, object>> { new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "REV_SERIES_NAME", Unique("RS") } } });
            RevisionSeriesListMaster oSeries = new RevisionSeriesListMaster { PROCESS_ID = 1, REV_SERIES_ID = int.Parse(Assert.Single(new GateWay.CMaster().ManageMaster(oHeader).ObjectInfo).ObjectId.ToString()),
                revisionSeriesList = new List<RevisionSeriesListItem> { new RevisionSeriesListItem { OPERATION_ID = 0, INTERNAL_REV_NO = 0, EXTERNAL_REV_NO = "P1" } } };
            // The request keeps a reference to oSeries, so changing its item changes what the
            // second call sends.
            RevisionSeriesListMasterRequest oRequest = new RevisionSeriesListMasterRequest { Token = sToken, revisionSeriesListMaster = new List<RevisionSeriesListMaster> { oSeries } };
            AssertSucceeded(new GateWay.CMaster().ManageRevisionSeriesList(oRequest));
            // The internal number is given on save: the same external number sent as the next revision is refused.
            oSeries.revisionSeriesList[0].INTERNAL_REV_NO = 1;
            ProcessResponse oRefused = new GateWay.CMaster().ManageRevisionSeriesList(oRequest);
            Assert.Contains("External Revision Number (P1) already stands in the revision series.", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
            // The series still holds one detail row.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = {0}::int", oSeries.REV_SERIES_ID.ToString())));
        }
            [Fact]
        public void ListValuesOfAValueBlockAreSavedAndReadBackAndATakenValueIsRefused()
        {
            string sToken = TestSession.Open(18103);
            BlockMaster oBlock = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("DSC"), BLOCK_DESC = "Discipline", BLOCK_TYPE = (int)BlockType.VALUE_BLOCK, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 3 };
            AssertSucceeded(CreateBlock(sToken, oBlock));
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);
            // The template is made with no start, end or next number, none of which a value block
            // uses.
            object oTemplateId = Template(sToken, Unique("TPL"), "Disciplines", oBlock.BLOCK_ID, null, null, null);

            // Reading the value list needs the VIEW right on the masters.
            GrantOnMasters(sToken, CEnumerator.Masters.Security.VIEW);
            List<object> oListIds = new List<object>();
            // CIV is added twice. Messages are cleared before each try, so the refusal of the
            // second CIV is the message left afterwards.
            foreach (string sValue in new[] { "CIV", "MEC", "CIV" })
            {
                DataSet oValue = null;
                oGenerator.GetSchemaManageLOV(CEnumerator.NumberGenerator.Operations.Create, ref oValue);
                // The value row takes process id, template, block, the value and its description.
                oValue.Tables["INPUT_MAIN"].Rows.Add(1, oTemplateId, oBlock.BLOCK_ID, sValue, sValue + " works");
                oBaton.Messages.Clear();
                if (oGenerator.ManageLOV(CEnumerator.NumberGenerator.Operations.Create, ref oValue) == ReturnCode.Success)
                {
                    // A successful create writes NGEN_LIST_ID into the input row.
                    oListIds.Add(oValue.Tables["INPUT_MAIN"].Rows[0]["NGEN_LIST_ID"]);
                }
            }
            // Only CIV and MEC are stored.
            Assert.Equal(2, oListIds.Count);
            Assert.Contains(oBaton.Messages, m => m.Message == "This value is already in the list of the block.");

            DataSet oRead = oGenerator.GetSchemaGetLovDetails();
            oRead.Tables["INPUT_MAIN"].Rows.Add(1, oTemplateId, oBlock.BLOCK_ID);
            DataSet oValues = null;
            Assert.True(oGenerator.GetLovDetails(oRead, ref oValues) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // The values come back in the order they were added.
            Assert.Equal(new[] { "CIV", "MEC" }, oValues.Tables[0].AsEnumerable().Select(r => r["VALUE"].ToString()).ToArray());

            // A value is taken off with the write right on the masters, which is their Edit right (Masters.Security.WRITE).
            GrantOnMasters(sToken, CEnumerator.Masters.Security.EDIT);
            DataSet oRemove = null;
            oGenerator.GetSchemaManageLOV(CEnumerator.NumberGenerator.Operations.Remove, ref oRemove);
            // The removal takes only a process id and the list id of CIV.
            oRemove.Tables["INPUT_MAIN"].Rows.Add(1, oListIds[0]);
            Assert.True(oGenerator.ManageLOV(CEnumerator.NumberGenerator.Operations.Remove, ref oRemove) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.True(oGenerator.GetLovDetails(oRead, ref oValues) == ReturnCode.Success);
            // Only MEC is left in the list.
            Assert.Equal(new[] { "MEC" }, oValues.Tables[0].AsEnumerable().Select(r => r["VALUE"].ToString()).ToArray());
            // An update (refused at its right, SYSTEM_CONTROL) checks the value too: one the block's list holds already.
            DataSet oSecond = null;
            oGenerator.GetSchemaManageLOV(CEnumerator.NumberGenerator.Operations.Create, ref oSecond);
            oSecond.Tables["INPUT_MAIN"].Rows.Add(1, oTemplateId, oBlock.BLOCK_ID, "ELE", "ELE works");
            Assert.Equal(ReturnCode.Success, oGenerator.ManageLOV(CEnumerator.NumberGenerator.Operations.Create, ref oSecond));
            DataSet oUpdate = null;
            oGenerator.GetSchemaManageLOV(CEnumerator.NumberGenerator.Operations.Update, ref oUpdate);
            // The update row takes process id, list id, new value and description; MEC is already
            // in the list.
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, oSecond.Tables["INPUT_MAIN"].Rows[0]["NGEN_LIST_ID"], "MEC", "again");
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oGenerator.ManageLOV(CEnumerator.NumberGenerator.Operations.Update, ref oUpdate));
            Assert.Contains(oBaton.Messages, m => m.Message == "This value is already in the list of the block.");
            oBaton.Messages.Clear();
            DataSet oNone = null;
            // A null input and an empty DataSet are refused with different messages.
            Assert.NotEqual(ReturnCode.Success, oGenerator.ManageLOV(CEnumerator.NumberGenerator.Operations.Remove, ref oNone));
            Assert.Contains(oBaton.Messages, m => m.Message == "The value list input is missing.");
            oBaton.Messages.Clear();
            DataSet oNothing = new DataSet();
            Assert.NotEqual(ReturnCode.Success, oGenerator.ManageLOV(CEnumerator.NumberGenerator.Operations.Remove, ref oNothing));
            Assert.Contains(oBaton.Messages, m => m.Message == "The number generator request could not be processed: The input is missing or not valid.");
        }

        [Fact]
        public void BlockQueryThatChangesDataIsRefusedWhenALineBreakFollowsItsKeyword()
        {
            string sToken = TestSession.Open(18621);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);
            DataSet oTemplate = null;
            oGenerator.GetSchemaManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Create, ref oTemplate);
            oTemplate.Tables["INPUT_MAIN"].Rows.Add(1, Unique("TPL"), "Sheet numbers", 1);
            // One placeholder block row with block id 1 and no numbers gives IsValidQuery a
            // template to check the query against.
            oTemplate.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, 1, 1, 1, null, null, 0, 1, null, null, null, null);
            // A SELECT split by a line break is accepted.
            Assert.True(oGenerator.IsValidQuery(1, "SELECT BLOCK_CODE\nFROM NGEN_BLOCK_MASTER", oTemplate), string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // UPDATE is followed by a line break rather than a space and is still found to change
            // data.
            Assert.False(oGenerator.IsValidQuery(1, "UPDATE\nNGEN_BLOCK_MASTER SET BLOCK_DESC = BLOCK_DESC WHERE BLOCK_ID = -1", oTemplate));
            Assert.Contains(oBaton.Messages, m => m.Message == "The numbering template could not be checked: The query of a block is missing or would change data.");
        }

        [Fact]
        public void NumberWithAnApostropheIsMarkedDeleted()
        {
            string sToken = TestSession.Open(18622);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);
            // A plain number and one holding an apostrophe are both marked deleted without error.
            Assert.True(oGenerator.MarkDeletedNumbers(Unique("PRJ"), (int)CEnumerator.NumberType.Project) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.True(oGenerator.MarkDeletedNumbers(Unique("O'HARE"), (int)CEnumerator.NumberType.Project) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
        }

        [Fact]
        public void ListValueIsRefusedWhenTheValueOfABlockItDependsOnIsNotInThatBlocksList()
        {
            string sToken = TestSession.Open(10746);
            // Two value blocks: Area's values will depend on Discipline's.
            BlockMaster oDiscipline = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("DSC"), BLOCK_DESC = "Discipline", BLOCK_TYPE = (int)BlockType.VALUE_BLOCK, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 3 };
            BlockMaster oArea = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("ARE"), BLOCK_DESC = "Area", BLOCK_TYPE = (int)BlockType.VALUE_BLOCK, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 3 };
            AssertSucceeded(CreateBlock(sToken, oDiscipline));
            AssertSucceeded(CreateBlock(sToken, oArea));
            GrantOnMasters(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.EDIT, CEnumerator.Masters.Security.VIEW, CEnumerator.Masters.Security.DELETE);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);
            DataSet oTemplate = null;
            oGenerator.GetSchemaManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Create, ref oTemplate);
            oTemplate.Tables["INPUT_MAIN"].Rows.Add(1, Unique("TPL"), "Areas by discipline", 1);
            // Discipline is block row 1 and Area block row 2, with different values in their
            // third, fourth and eighth places.
            oTemplate.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, oDiscipline.BLOCK_ID, 1, 1, null, null, 0, 1, null, null, null, null);
            oTemplate.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(2, oArea.BLOCK_ID, 2, 0, null, null, 0, 2, null, null, null, null);
            // The link row makes Area depend on Discipline.
            oTemplate.Tables["INPUT_BLOCK_LINKS"].Rows.Add(1, oArea.BLOCK_ID, oDiscipline.BLOCK_ID);
            Assert.True(oGenerator.ManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Create, ref oTemplate) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // The create writes TEMPLATE_ID back into its INPUT_MAIN row.
            object oTemplateId = oTemplate.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"];
            // Each tuple is block, value and the Discipline value it depends on: CIV goes into
            // Discipline, N1 depends on CIV, and N2 depends on XYZ.
            ReturnCode[] aeResults = new[] { (oDiscipline.BLOCK_ID, "CIV", null), (oArea.BLOCK_ID, "N1", "CIV"), (oArea.BLOCK_ID, "N2", "XYZ") }.Select(v =>
            {
                DataSet oValue = null;
                oGenerator.GetSchemaManageLOV(CEnumerator.NumberGenerator.Operations.Create, ref oValue);
                oValue.Tables["INPUT_MAIN"].Rows.Add(1, oTemplateId, v.Item1, v.Item2, v.Item2);
                // Only values with a dependency get an INPUT_DEPENDENT_BLOCK_DETAILS row naming
                // the Discipline block and its value.
                if (v.Item3 != null) oValue.Tables["INPUT_DEPENDENT_BLOCK_DETAILS"].Rows.Add(1, oDiscipline.BLOCK_ID, v.Item3);
                return oGenerator.ManageLOV(CEnumerator.NumberGenerator.Operations.Create, ref oValue);
            }).ToArray();
            // XYZ is not in Discipline's list, so only the third value is refused.
            Assert.Equal(new[] { ReturnCode.Success, ReturnCode.Success, ReturnCode.Failure }, aeResults);
            Assert.Contains(oBaton.Messages, m => m.Message == "The blocks the list value depends on are not valid.");
        }

        /// <summary>A block query that takes another block's value (named between double angle brackets) is valid only with a link to that block.</summary>
        [Fact]
        public void BlockQueryOnAnotherBlockIsValidOnlyWithItsLink()
        {
            string sToken = TestSession.Open(18623);
            BlockMaster oSerial = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("SER"), BLOCK_DESC = "Serial", BLOCK_TYPE = (int)BlockType.Autogenerate, DATA_TYPE = (int)BlockDataType.Numeric, LENGTH = 4 };
            AssertSucceeded(CreateBlock(sToken, oSerial));
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CNumberGenerator oGenerator = new CNumberGenerator(ref oBaton);
            DataSet oTemplate = null;
            oGenerator.GetSchemaManageNumberingTemplate(CEnumerator.NumberGenerator.Operations.Create, ref oTemplate);
            oTemplate.Tables["INPUT_MAIN"].Rows.Add(1, Unique("TPL"), "Sheet numbers", 1);
            // One placeholder block row with block id 1 carries the query being checked.
            oTemplate.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(1, 1, 1, 1, null, null, 0, 1, null, null, null, null);
            // The query names the serial block by its code between double angle brackets.
            string sQuery = "SELECT BLOCK_CODE FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = <<" + oSerial.BLOCK_CODE + ">>";
            Assert.False(oGenerator.IsValidQuery(1, sQuery, oTemplate));
            Assert.Contains(oBaton.Messages, m => m.Message == "A block whose query names another block needs its link to that block.");
            // The link row joins block 1 to the serial block, after which the same query passes.
            oTemplate.Tables["INPUT_BLOCK_LINKS"].Rows.Add(1, 1, oSerial.BLOCK_ID);
            oBaton.Messages.Clear();
            Assert.True(oGenerator.IsValidQuery(1, sQuery, oTemplate), string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
        }

        /// <summary>A block read for one section (BlockProperty 0, 1 or 2) gives that section alone; without one it gives all three.</summary>
        [Fact]
        public void BlockReadForOneSectionGivesThatSectionAlone()
        {
            string sToken = TestSession.Open(10747);
            BlockMaster oBlock = new BlockMaster { PROCESS_ID = 1, BLOCK_CODE = Unique("BLK"), BLOCK_DESC = "Zone", BLOCK_TYPE = (int)BlockType.Manual, DATA_TYPE = (int)BlockDataType.AlphaNumeric, LENGTH = 2 };
            AssertSucceeded(CreateBlock(sToken, oBlock));
            // The section names are in BlockProperty order: 0 is BlockMaster, 1 DateFormats, 2
            // Usage.
            string[] asSections = { "BlockMaster", "DateFormats", "Usage" };
            for (int i = 0; i < asSections.Length; i++)
            {
                // The request sends the block id together with the section number as a second
                // property.
                DataResponse oDetails = new GateWay.CMaster().GetBlockMasterDetails(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "BLOCK_ID", PROPERTY_VALUE = oBlock.BLOCK_ID.ToString() }, new ObjectProperty { PROPERTY = "BlockProperty", PROPERTY_VALUE = i } } });
                // The keys must equal exactly that one section.
                Assert.Equal(new[] { asSections[i] }, oDetails.DataList.Keys);
            }
        }
    }
}
