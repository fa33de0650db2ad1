/*
 * Exercises the setup of master data through the GateWay.CMaster, GateWay.CCustomProperties and
 * GateWay.CProjects gateways, and through the CMaster, CCustomProperties, CUtility, CProjects and
 * CDocument classes driven over a signed-in CBaton. It covers distribution lists (personal and
 * master), custom characteristics with their classes, value lists and object links, custom
 * property values on documents, mail mappings and templates, and workflow designs and teams. Each
 * test opens its own session, grants the rights the call under test checks, and builds its
 * requests with the helpers at the top of each region. It then checks both the response (status,
 * exact error texts or baton messages) and the database directly through the statically imported
 * TestSession helpers Scalar and Query. Names come from Unique, so a row found by name in a query
 * belongs to the test that made it.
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

namespace PelvaNix.Tests
{
    /// <summary>Distribution lists, workflow teams and custom characteristics, through the CMaster gateway.</summary>
    public class MasterSetupTests
    {

        /// <summary>
        /// Reads ADMIN's USER_ID from USER_MSTR on every call instead of assuming a fixed id. Tests
        /// pass it wherever a contract asks for a user id rather than a login name, such as list
        /// members, team stage users and the owner of a personal list.
        /// </summary>
        private static int AdminUserId()
        {
            return Convert.ToInt32(Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", "ADMIN"));
        }

        #region Distribution lists

        /// <summary>ADMIN is given rights on an object type at the master level, where the checks ask them of every login (no ADMIN bypass there).</summary>
        internal static void Grant(string sToken, CEnumerator.Objects eType, params CEnumerator.Masters.Security[] aeRights)
        {
            // A fresh baton is signed in with the same token, so the grant below is made under the
            // session's own login. The rights are cast to int because GrantOnMasterItem takes
            // plain ids. Tests call this before the gateway call whose right check it satisfies;
            // calling it afterwards would leave that call refused.
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            GrantOnMasterItem(oBaton, (int)eType, "ADMIN", aeRights.Select(e => (int)e).ToArray());
        }


        /// <summary>
        /// Sends the caller's DistributonList object inside a one-item request. Tests read DL_ID
        /// back from that same header after a successful create, so the create fills the id into
        /// the object it was given. After a refusal the id stays null.
        /// </summary>
        private static ProcessResponse CreateDistributionList(string sToken, DistributonList oList)
        {
            return new GateWay.CMaster().CreateDistributionList(new DistributonListRequest { Token = sToken, distributonList = new List<DistributonList> { oList } });
        }

        [Fact]
        public void DistributionListCreatedWithAUserIsReadBackWithItsMember()
        {
            // The number given to Open here is also used below as a PROJECT_ID, in the
            // ORDER_RESOURCES row and in the project-filtered read.
            string sToken = TestSession.Open(9800);
            string sName = Unique("DL");
            // A manual master-level list (OBJECT_ID 0) with ADMIN as its only member, given as an
            // add (OPERATION_ID 0) at position 1.
            DistributonList oList = new DistributonList
            {
                PROCESS_ID = 1,
                dlHeader = new DlHeader { DL_CODE = sName, DL_DESC = sName, OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Master, OBJECT_ID = 0, DL_TYPE = (int)CEnumerator.DistributionListType.Manual, DL_CATEGORY = 1 },
                dlUsers = new List<DlUser> { new DlUser { OPERATION_ID = 0, USER_ID = AdminUserId(), SL_NO = 1 } }
            };
            // AssertSucceeded comes first, so a refused create fails with its errors shown rather
            // than with an InvalidOperationException from DL_ID.Value on the next line.
            AssertSucceeded(CreateDistributionList(sToken, oList));
            int iListId = oList.dlHeader.DL_ID.Value;

            // Request pairs each name with its value as a request parameter. The response's
            // DataList maps a table name to its rows, each row a list of BaseDataType fields that
            // Field reads by column name.
            DataResponse oDetails = new GateWay.CMaster().GetDistributionListDetails(Request(sToken, ("DL_ID", iListId)));
            AssertSucceeded(oDetails);
            // Single makes the test fail if the details read returns no DL_DETAILS row or more
            // than one.
            Assert.Equal(sName, Field(oDetails.DataList["DL_DETAILS"].Single(), "DL_DESC").ToString());
            List<BaseDataType> oMember = oDetails.DataList["DL_USER"].Single();
            Assert.Equal("ADMIN", Field(oMember, "LOGIN_NAME").ToString());
            // No groups were sent with the create, so the DL_USER_GROUPS table comes back present
            // but empty rather than missing.
            Assert.Empty(oDetails.DataList["DL_USER_GROUPS"]);
            // Read for a project (eBizLogicMaster #20544), the list shows only its users who are resources of the project.
            Query("INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME) VALUES (9800, 'ADMIN') RETURNING ORDER_ID");
            Assert.Equal("ADMIN", Field(new GateWay.CMaster().GetDistributionListDetails(Request(sToken, ("DL_ID", iListId), ("PROJECT_ID", 9800))).DataList["DL_USER"].Single(), "LOGIN_NAME").ToString());
            // No ORDER_RESOURCES row is inserted for PROJECT_ID 9801 in this test, so ADMIN is
            // filtered out of the member list and DL_USER is empty.
            Assert.Empty(new GateWay.CMaster().GetDistributionListDetails(Request(sToken, ("DL_ID", iListId), ("PROJECT_ID", 9801))).DataList["DL_USER"]);

            // Renamed, it reads back under its new name; a list that does not exist is refused and nothing is written
            // (UpdateDistributionList went on after its check refused: the check answers UNKNOWN, its caller compared Failure).
            DistributonListRequest oRename = new DistributonListRequest { Token = sToken, distributonList = new List<DistributonList> { new DistributonList { PROCESS_ID = 1, dlHeader = new DlHeader { DL_ID = iListId, DL_DESC = sName + " 2", OBJECT_TYPE = oList.dlHeader.OBJECT_TYPE, OBJECT_ID = 0, DL_TYPE = oList.dlHeader.DL_TYPE } } } };
            // The rename request carries only DL_ID, the new description and the list's type and
            // object. The read that follows checks that the description alone changed.
            AssertSucceeded(new GateWay.CMaster().UpdateDistributionList(oRename));
            Assert.Equal(sName + " 2", Field(new GateWay.CMaster().GetDistributionListDetails(Request(sToken, ("DL_ID", iListId))).DataList["DL_DETAILS"].Single(), "DL_DESC").ToString());
            // The same request object is reused with an id that no list is expected to have. That
            // makes the refusal below depend on the id alone, since the rest of the header was
            // just accepted.
            oRename.distributonList[0].dlHeader.DL_ID = 987654;
            ProcessResponse oUnknown = new GateWay.CMaster().UpdateDistributionList(oRename);
            // ProcessStatus holds the ReturnCode as an int, hence the cast. Errors holds whole
            // messages, so Contains on the list needs the exact text, including its full stop.
            Assert.Equal((int)ReturnCode.Failure, oUnknown.ProcessDetails[0].ProcessStatus);
            Assert.Contains("The distribution list does not exist.", oUnknown.ProcessDetails[0].Errors);

            // Removed, the list is gone; removing it again is refused with its message (eBizLogicMaster 412).
            DistributonListRequest oRemove = new DistributonListRequest { Token = sToken, distributonList = new List<DistributonList> { new DistributonList { PROCESS_ID = 1, dlHeader = new DlHeader { DL_ID = iListId } } } };
            AssertSucceeded(new GateWay.CMaster().RemoveDistributionList(oRemove));
            Assert.Contains("The distribution list does not exist.", new GateWay.CMaster().RemoveDistributionList(oRemove).ProcessDetails[0].Errors);
        }

        [Fact]
        public void DistributionListIsRefusedForATakenNameAndAnUnknownUser()
        {
            string sToken = TestSession.Open(9801);
            string sName = Unique("DL");
            DlHeader oHeader = new DlHeader { DL_DESC = sName, OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Master, OBJECT_ID = 0, DL_TYPE = (int)CEnumerator.DistributionListType.Manual };
            // This header has no DL_CODE and no DL_CATEGORY; the create still succeeds, and its
            // DL_DESC is what the refused create below collides with.
            AssertSucceeded(CreateDistributionList(sToken, new DistributonList { PROCESS_ID = 1, dlHeader = oHeader }));

            // One request carries two faults at once, a taken name and a user id no user has. The
            // single response is expected to report both.
            DistributonList oAgain = new DistributonList
            {
                PROCESS_ID = 2,
                dlHeader = new DlHeader { DL_DESC = sName, OBJECT_TYPE = oHeader.OBJECT_TYPE, OBJECT_ID = 0, DL_TYPE = oHeader.DL_TYPE },
                dlUsers = new List<DlUser> { new DlUser { OPERATION_ID = 0, USER_ID = 987654 } }
            };
            ProcessResponse oRefused = CreateDistributionList(sToken, oAgain);
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            // The errors are joined with spaces so that each expected message can be found
            // wherever it sits in the list. Both checks pass only if validation goes on past the
            // first fault.
            string sErrors = string.Join(" ", oRefused.ProcessDetails[0].Errors);
            Assert.Contains("A distribution list with this name exists already", sErrors);
            Assert.Contains("These users do not exist: (987654)", sErrors);
            // A refused create leaves DL_ID null on the caller's header; the count below confirms
            // that no row was written.
            Assert.Null(oAgain.dlHeader.DL_ID);
            // The name is unique to this test, so exactly one row means the first create wrote its
            // row and the refused second one wrote none.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DISTRIBUTION_LIST WHERE DL_DESC = {0}", sName)));

            // A manual list (DL_TYPE 0) renamed to a taken name is refused by the update's check too.
            DlHeader oOther = new DlHeader { DL_DESC = Unique("DL"), OBJECT_TYPE = oHeader.OBJECT_TYPE, OBJECT_ID = 0, DL_TYPE = oHeader.DL_TYPE };
            // A second list with a fresh name is made so it can be renamed onto the first list's
            // name. Its DL_ID is filled in by the create and used in the update.
            AssertSucceeded(CreateDistributionList(sToken, new DistributonList { PROCESS_ID = 3, dlHeader = oOther }));
            ProcessResponse oRename = new GateWay.CMaster().UpdateDistributionList(new DistributonListRequest { Token = sToken, distributonList = new List<DistributonList> { new DistributonList { PROCESS_ID = 1, dlHeader = new DlHeader { DL_ID = oOther.DL_ID, DL_DESC = sName, OBJECT_TYPE = oOther.OBJECT_TYPE, OBJECT_ID = 0, DL_TYPE = oOther.DL_TYPE } } } });
            Assert.Contains("A distribution list with this name exists already.", string.Join(" ", oRename.ProcessDetails[0].Errors));
        }

        [Fact]
        public void PersonalDistributionListIsKeptToItsOwnerAndListedByOwner()
        {
            string sToken = TestSession.Open(9802);
            int iAdminId = AdminUserId();
            DistributonList oOthers = new DistributonList { PROCESS_ID = 1, dlHeader = new DlHeader { DL_DESC = Unique("Mine"), OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Project, OBJECT_ID = iAdminId + 1000 } };
            // OBJECT_TYPE Project with an OBJECT_ID other than ADMIN's own id (its id plus 1000)
            // is refused as invalid data. With ADMIN's id, the create below succeeds.
            ProcessResponse oRefused = CreateDistributionList(sToken, oOthers);
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            Assert.Contains("The distribution list data is not valid", string.Join(" ", oRefused.ProcessDetails[0].Errors));

            string sName = Unique("Mine");
            DistributonList oOwn = new DistributonList { PROCESS_ID = 2, dlHeader = new DlHeader { DL_DESC = sName, OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Project, OBJECT_ID = iAdminId } };
            AssertSucceeded(CreateDistributionList(sToken, oOwn));
            // Read with no DL_ID, only the owner's OBJECT_TYPE and OBJECT_ID, this returns all of
            // that owner's lists, so the new one is searched for among them.
            DataResponse oMine = new GateWay.CMaster().GetDistributionListDetails(Request(sToken, ("OBJECT_TYPE", (int)CEnumerator.SecurityEunm.Project), ("OBJECT_ID", iAdminId)));
            Assert.Contains(sName, oMine.DataList["DL_DETAILS"].Select(r => Field(r, "DL_DESC").ToString()));
            // No DL_TYPE was sent with the create, yet the stored row reads back 0. The test
            // relies on that default.
            Assert.Equal(0, Convert.ToInt32(Field(oMine.DataList["DL_DETAILS"].Single(r => Field(r, "DL_DESC").ToString() == sName), "DL_TYPE")));
        }

        [Fact]
        public void DistributionListReadByItsIdAndOwnerGivesThatListAlone()
        {
            string sToken = TestSession.Open(93206);
            int iAdminId = AdminUserId();
            DlHeader oFirst = new DlHeader { DL_DESC = Unique("Mine"), OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Project, OBJECT_ID = iAdminId };
            DlHeader oSecond = new DlHeader { DL_DESC = Unique("Mine"), OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Project, OBJECT_ID = iAdminId };
            // Both lists have the same owner. Read by owner alone, both would be returned, so the
            // single-row check below shows that DL_ID narrows the owner's lists to one.
            AssertSucceeded(CreateDistributionList(sToken, new DistributonList { PROCESS_ID = 1, dlHeader = oFirst }));
            AssertSucceeded(CreateDistributionList(sToken, new DistributonList { PROCESS_ID = 2, dlHeader = oSecond }));
            DataResponse oDetails = new GateWay.CMaster().GetDistributionListDetails(Request(sToken, ("DL_ID", oFirst.DL_ID.Value), ("OBJECT_TYPE", (int)CEnumerator.SecurityEunm.Project), ("OBJECT_ID", iAdminId)));
            Assert.Equal(oFirst.DL_DESC, Field(Assert.Single(oDetails.DataList["DL_DETAILS"]), "DL_DESC").ToString());
        }

        [Fact]
        public void PersonalListOfTheSecondTypeIsNotRenamedToATakenNameWhenItsTypeIsNotSent()
        {
            string sToken = TestSession.Open(93207);
            int iAdminId = AdminUserId();
            // Both lists share OBJECT_TYPE 20, owner ADMIN and the Default list type, so their
            // names must differ within that owner.
            DlHeader oFirst = new DlHeader { DL_DESC = Unique("Own"), OBJECT_TYPE = 20, OBJECT_ID = iAdminId, DL_TYPE = (int)CEnumerator.DistributionListType.Default };
            DlHeader oSecond = new DlHeader { DL_DESC = Unique("Own"), OBJECT_TYPE = 20, OBJECT_ID = iAdminId, DL_TYPE = (int)CEnumerator.DistributionListType.Default };
            AssertSucceeded(CreateDistributionList(sToken, new DistributonList { PROCESS_ID = 1, dlHeader = oFirst }));
            AssertSucceeded(CreateDistributionList(sToken, new DistributonList { PROCESS_ID = 2, dlHeader = oSecond }));
            // The rename sends no DL_TYPE: the list is checked as the type it has.
            ProcessResponse oRefused = new GateWay.CMaster().UpdateDistributionList(new DistributonListRequest { Token = sToken, distributonList = new List<DistributonList> { new DistributonList { PROCESS_ID = 1,
                dlHeader = new DlHeader { DL_ID = oSecond.DL_ID, DL_DESC = oFirst.DL_DESC } } } });
            Assert.Contains("A personal distribution list with this name exists already.", string.Join(" ", oRefused.ProcessDetails[0].Errors));
            // Arguments are passed as strings and cast with ::int in the SQL where the column is
            // numeric. The description read straight from the table shows the refused rename
            // changed nothing.
            Assert.Equal(oSecond.DL_DESC, Scalar("SELECT DL_DESC FROM DISTRIBUTION_LIST WHERE DL_ID = {0}::int", oSecond.DL_ID.ToString()));
        }

        [Fact]
        public void PrivateDistributionListOfAUserIsReadByHimAloneAndNotByAnother()
        {
            string sToken = TestSession.Open(44173);
            int iAdminId = AdminUserId();
            // The list belongs to ADMIN as a user object (Objects.eUser) and is marked private by
            // its category.
            DlHeader oOwn = new DlHeader { DL_DESC = Unique("Own"), OBJECT_TYPE = (int)CEnumerator.Objects.eUser, OBJECT_ID = iAdminId, DL_TYPE = (int)CEnumerator.DistributionListType.Manual, DL_CATEGORY = (int)DistributionListCategory.ePrivate };
            AssertSucceeded(CreateDistributionList(sToken, new DistributonList { PROCESS_ID = 1, dlHeader = oOwn }));
            // Picks the DL_DESC of every row in the DISTRIBUTION_LIST table of a list response;
            // the three reads below all go through it.
            System.Func<DataResponse, IEnumerable<string>> fnNames = r => r.DataList["DISTRIBUTION_LIST"].Select(x => Field(x, "DL_DESC").ToString());
            Assert.Contains(oOwn.DL_DESC, fnNames(new GateWay.CMaster().GetDistributionList(Request(sToken, ("OBJECT_TYPE", (int)CEnumerator.Objects.eUser)))));

            // A second user is signed in on a baton of its own. CMaster is then used directly on
            // that baton, so the requests below carry a null token and run as that user.
            CBaton oOther = SecurityTests.SignedInAs(44174, out string sOther, 44174);
            CMaster oMaster = new CMaster(ref oOther);
            // None of the three reads by the other user shows the private list: not when asked for
            // ADMIN's user lists, not unfiltered, and not when asked for the list by its id.
            Assert.DoesNotContain(oOwn.DL_DESC, fnNames(oMaster.GetDistributionList(Request(null, ("OBJECT_TYPE", (int)CEnumerator.Objects.eUser), ("OBJECT_ID", iAdminId)))));
            Assert.DoesNotContain(oOwn.DL_DESC, fnNames(oMaster.GetDistributionList(Request(null))));
            // A details read of another user's private list answers with an empty DL_DETAILS
            // table.
            Assert.Empty(oMaster.GetDistributionListDetails(Request(null, ("DL_ID", oOwn.DL_ID.Value))).DataList["DL_DETAILS"]);
        }

        #endregion

        #region Custom characteristics

        /// <summary>
        /// Wraps one characteristic in a request. On success the create writes CHAR_ID back into
        /// the caller's object, which the tests read straight afterwards.
        /// </summary>
        private static ProcessResponse CreateCharacteristic(string sToken, CustomCharMaster oCharacteristic)
        {
            return new GateWay.CMaster().CreateCustomCharMaster(new CustomCharMasterRequest { Token = sToken, oCustomCharMaster = new List<CustomCharMaster> { oCharacteristic } });
        }

        /// <summary>ManageCustomCharClassObjectLink of class iClass to object iObject of type iType (a module its validation takes), added as OPERATION_ID 1.</summary>
        internal static ProcessResponse LinkClass(string sToken, int iType, int iObject, int iClass)
        {
            // The long type names are the CustomProperties contracts, written out in full because
            // this file imports only the Master namespace.
            return new GateWay.CCustomProperties().ManageCustomCharClassObjectLink(new Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMasterRequest { Token = sToken,
                classObjectLinkMaster = new List<Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMaster> { new Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMaster { PROCESS_ID = 1, OBJECT_ID = iObject,
                    OBJECT_TYPE = iType, customCharClassLinks = new List<Wrench_DataContract.CustomProperties.CustomCharClassLink> { new Wrench_DataContract.CustomProperties.CustomCharClassLink { CLASS_ID = iClass, OPERATION_ID = 1 } } } } });
        }

        [Fact]
        public void CharacteristicCreatedGetsItsOwnFieldAndIsReadBack()
        {
            string sToken = TestSession.Open(9820);
            // Spaces are stripped from the unique name before it becomes a characteristic name, as
            // with every characteristic name in this file; distribution-list and class names keep
            // theirs.
            string sName = Unique("Grade").Replace(" ", "");
            CustomCharMaster oCharacteristic = new CustomCharMaster
            {
                PROCESS_ID = 1, CHAR_NAME = sName, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 20,
                CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, DEFAULT_VALUE = "B"
            };
            AssertSucceeded(CreateCharacteristic(sToken, oCharacteristic));
            int iCharId = oCharacteristic.CHAR_ID.Value;

            DataResponse oDetails = new GateWay.CMaster().GetCustomCharMasterDetails(Request(sToken, ("CHAR_ID", (long)iCharId)));
            AssertSucceeded(oDetails);
            List<BaseDataType> oRow = oDetails.DataList["Characters"].Single();
            Assert.Equal(sName, Field(oRow, "CHAR_NAME").ToString());
            // The create names the characteristic's column from its new id. CHAR_ID 57, for
            // example, gives FIELD_NAME "CHAR_57". Later tests build field names the same way
            // instead of reading them.
            Assert.Equal("CHAR_" + iCharId, Field(oRow, "FIELD_NAME").ToString());
            Assert.Equal(20, Convert.ToInt32(Field(oRow, "FIELD_SIZE")));
            Assert.Equal("B", Field(oRow, "DEFAULT_VALUE").ToString());
            // The details response also carries a DataType table; the test only checks that it has
            // rows.
            Assert.NotEmpty(oDetails.DataList["DataType"]);

            // UpdateCustomCharMaster asks the masters' edit right it names (EDIT_RIGHT); with it the edit is read back.
            oCharacteristic.DEFAULT_VALUE = "C";
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Modify);
            AssertSucceeded(new GateWay.CMaster().UpdateCustomCharMaster(new CustomCharMasterRequest { Token = sToken, oCustomCharMaster = new List<CustomCharMaster> { oCharacteristic } }));
            oDetails = new GateWay.CMaster().GetCustomCharMasterDetails(Request(sToken, ("CHAR_ID", (long)iCharId)));
            Assert.Equal("C", Field(oDetails.DataList["Characters"].Single(), "DEFAULT_VALUE").ToString());
        }

        [Fact]
        public void CharacteristicIsRefusedForATakenNameOrABadNameAndSize()
        {
            string sToken = TestSession.Open(9821);
            string sName = Unique("Class").Replace(" ", "");
            // The first characteristic sets up the name for the collision below: an Integer of
            // size 5.
            AssertSucceeded(CreateCharacteristic(sToken, new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = sName, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, FIELD_SIZE = 5, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer }));

            ProcessResponse oTaken = CreateCharacteristic(sToken, new CustomCharMaster { PROCESS_ID = 2, CHAR_NAME = sName, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, FIELD_SIZE = 5, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer });
            Assert.Equal((int)ReturnCode.Failure, oTaken.ProcessDetails[0].ProcessStatus);
            Assert.Contains("A characteristic with this name exists already", string.Join(" ", oTaken.ProcessDetails[0].Errors));

            // A name with a comma, 16 digits for an Integer and a default with decimals are all
            // sent in one request. The three checks below expect all three faults reported
            // together.
            ProcessResponse oBad = CreateCharacteristic(sToken, new CustomCharMaster { PROCESS_ID = 3, CHAR_NAME = "Grade, class", DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, FIELD_SIZE = 16, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, DEFAULT_VALUE = "1.5" });
            string sErrors = string.Join(" ", oBad.ProcessDetails[0].Errors);
            Assert.Contains("has a comma", sErrors);
            Assert.Contains("at most 15 digits", sErrors);
            Assert.Contains("An integer has no decimals", sErrors);
            // Counting both names at once: 1 means the first create's row exists and the refused
            // ones wrote nothing. 2 would mean the bad characteristic was stored too.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CUSTOM_CHAR_MSTR WHERE CHAR_NAME IN ({0}, {1})", sName, "Grade, class")));
        }

        [Fact]
        public void IntegerCharacteristicWithDecimalsIsRefusedNotMadeADecimalOne()
        {
            string sToken = TestSession.Open(93205);
            string sName = Unique("Count").Replace(" ", "");
            // DECIMAL_SIZE 2 on an Integer characteristic is refused outright; the count of 0
            // below shows no row was stored with another type in its place.
            ProcessResponse oRefused = CreateCharacteristic(sToken, new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = sName, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, FIELD_SIZE = 5, DECIMAL_SIZE = 2,
                CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer });
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            Assert.Contains("An integer has no decimals", string.Join(" ", oRefused.ProcessDetails[0].Errors));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CUSTOM_CHAR_MSTR WHERE CHAR_NAME = {0}", sName)));
        }

        [Fact]
        public void CharacteristicUpdatedWithoutItsNameIsSavedAndReportedSaved()
        {
            string sToken = TestSession.Open(93204);
            CustomCharMaster oCharacteristic = new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = Unique("Zone").Replace(" ", ""), DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 20,
                CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer, DEFAULT_VALUE = "North" };
            AssertSucceeded(CreateCharacteristic(sToken, oCharacteristic));
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Modify);
            // Only the default is sent: the update is saved and logged, and answers success with no error.
            CustomCharMaster oChange = new CustomCharMaster { PROCESS_ID = 1, CHAR_ID = oCharacteristic.CHAR_ID, DEFAULT_VALUE = "South" };
            ProcessResponse oSaved = new GateWay.CMaster().UpdateCustomCharMaster(new CustomCharMasterRequest { Token = sToken, oCustomCharMaster = new List<CustomCharMaster> { oChange } });
            AssertSucceeded(oSaved);
            // Besides the success status, an empty Errors list shows the update produced no error
            // text alongside it.
            Assert.Empty(oSaved.ProcessDetails[0].Errors);
            DataResponse oDetails = new GateWay.CMaster().GetCustomCharMasterDetails(Request(sToken, ("CHAR_ID", (long)oCharacteristic.CHAR_ID.Value)));
            Assert.Equal("South", Field(oDetails.DataList["Characters"].Single(), "DEFAULT_VALUE").ToString());
        }

        /// <summary>
        /// The class link gateway adds, changes and removes characteristics of a class (operations 0, 1 and 2 as its
        /// validation reads them) and refuses an unknown class and a multiple-value link of a characteristic without a list.
        /// </summary>
        [Fact]
        public void CharacteristicsAreLinkedToAClassChangedAndRemoved()
        {
            string sToken = TestSession.Open(50100);
            // Class creation and link reads are checked against the masters' rights, so CREATE and
            // VIEW are granted before the first call.
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.VIEW);
            int[] aiChars = new int[2];
            for (int i = 0; i < 2; i++)
            {
                CustomCharMaster oCharacteristic = new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = Unique("Link").Replace(" ", ""), DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 20, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer };
                AssertSucceeded(CreateCharacteristic(sToken, oCharacteristic));
                aiChars[i] = oCharacteristic.CHAR_ID.Value;
            }
            string sClass = Unique("Class");
            // The create response's id is not read; the class id is looked up by its unique name
            // instead.
            AssertSucceeded(new GateWay.CMaster().CreateCustomCharClassMaster(new CustomCharClassMasterRequest { Token = sToken, oCustomCharClassMaster = new List<CustomCharClassMaster> { new CustomCharClassMaster { PROCESS_ID = 1, CLASS_NAME = sClass, INHERIT_ON_REVISE = 1 } } }));
            int iClassId = Convert.ToInt32(Scalar("SELECT CLASS_ID FROM CUSTOM_CLASS_MSTR WHERE CLASS_NAME = {0}", sClass));

            // Sends one class with the given characteristic rows under PROCESS_ID 1. Each row's
            // OPERATION_ID selects add (0), change (1) or remove (2).
            Func<int, List<Wrench_DataContract.CustomProperties.CustomCharClassChars>, ProcessResponse> Link = (iClass, oChars) => new GateWay.CCustomProperties().ManageCustomCharClassLink(
                new Wrench_DataContract.CustomProperties.CustomCharClassLinkMasterRequest { Token = sToken, customCharClassLinkMaster = new List<Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster> { new Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster { PROCESS_ID = 1, CLASS_ID = iClass, customCharClassChars = oChars } } });
            AssertSucceeded(Link(iClassId, aiChars.Select(i => new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = i, OPERATION_ID = 0 }).ToList()));
            // Two rows added without their own INHERIT_ON_REVISE give "2 1": COUNT 2, and MIN 1
            // shows both rows took the class's flag of 1. The || concatenation is PostgreSQL
            // syntax.
            Assert.Equal("2 1", Scalar("SELECT COUNT(*) || ' ' || MIN(INHERIT_ON_REVISE) FROM CUSTOM_CLASS_CHAR_MSTR WHERE CLASS_ID = {0}", iClassId.ToString()).ToString());

            AssertSucceeded(Link(iClassId, new List<Wrench_DataContract.CustomProperties.CustomCharClassChars>
            {
                new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = aiChars[0], OPERATION_ID = 1, IS_MANDATORY = 1 },
                new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = aiChars[1], OPERATION_ID = 2 }
            }));
            // After changing the first row and removing the second, one row is left. With CHAR_ID
            // 57, for example, the aggregate reads "57 1", the 1 being its new IS_MANDATORY.
            Assert.Equal(aiChars[0] + " 1", Scalar("SELECT STRING_AGG(CHAR_ID || ' ' || IS_MANDATORY, ',') FROM CUSTOM_CLASS_CHAR_MSTR WHERE CLASS_ID = {0}", iClassId.ToString()).ToString());
            // The class's links are read back with the masters' View right; a read naming no class is refused.
            DataResponse oLinks = new GateWay.CCustomProperties().GetCustomClassCharLinkDetails(Request(sToken, ("CLASS_ID", iClassId)));
            Assert.Equal(aiChars[0], Convert.ToInt32(Field(Assert.Single(oLinks.DataList["ClassChars"]), "CHAR_ID")));
            // CHAR_COUNT in the class summary follows the removal above: one characteristic left.
            Assert.Equal(1, Convert.ToInt32(Field(Assert.Single(oLinks.DataList["ClassCharLinks"]), "CHAR_COUNT")));
            Assert.Contains(new GateWay.CCustomProperties().GetCustomClassCharLinkList(Request(sToken)).DataList["ClassCharLinks"], r => Convert.ToInt32(Field(r, "CLASS_ID")) == iClassId);
            // A details read without CLASS_ID returns exactly one error, checked as the only item.
            Assert.Equal("Give the CLASS_ID of the class to read.", Assert.Single(new GateWay.CCustomProperties().GetCustomClassCharLinkDetails(Request(sToken)).ProcessDetails[0].Errors));

            // Class 99999 is taken to be an id no class has. The refusal and its message are
            // checked on the first ProcessDetails entry.
            ProcessResponse oUnknown = Link(99999, new List<Wrench_DataContract.CustomProperties.CustomCharClassChars> { new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = aiChars[0], OPERATION_ID = 0 } });
            Assert.Equal((int)ReturnCode.Failure, oUnknown.ProcessDetails[0].ProcessStatus);
            Assert.Contains("The characteristic class does not exist.", oUnknown.ProcessDetails[0].Errors);
            // MULTIPLE_LOV 1 on a characteristic that has no value-list entries is refused. The
            // count of 1 below shows that neither this nor the unknown-class request added a row.
            ProcessResponse oMultiple = Link(iClassId, new List<Wrench_DataContract.CustomProperties.CustomCharClassChars> { new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = aiChars[1], OPERATION_ID = 0, MULTIPLE_LOV = 1 } });
            Assert.Equal((int)ReturnCode.Failure, oMultiple.ProcessDetails[0].ProcessStatus);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CUSTOM_CLASS_CHAR_MSTR WHERE CLASS_ID = {0}", iClassId.ToString())));

            // The class is not linked to a product structure usage that does not exist.
            Grant(sToken, CEnumerator.Objects.CUSTOM_PROPERTIES, CEnumerator.Masters.Security.ADD);
            // OBJECT_ID here reuses the session's number as a usage id that is not expected to
            // exist, so the link is refused for that reason.
            ProcessResponse oUsage = new GateWay.CCustomProperties().ManageCustomCharClassObjectLink(new Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMasterRequest { Token = sToken,
                classObjectLinkMaster = new List<Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMaster> { new Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMaster { PROCESS_ID = 1, OBJECT_ID = 50100,
                    OBJECT_TYPE = (int)CEnumerator.Modules.BOM_MO_USAGE, customCharClassLinks = new List<Wrench_DataContract.CustomProperties.CustomCharClassLink> { new Wrench_DataContract.CustomProperties.CustomCharClassLink { CLASS_ID = iClassId, OPERATION_ID = 0 } } } } });
            Assert.Contains("The product structure usage does not exist.", oUsage.ProcessDetails[0].Errors);
            // A class with no characteristics is linked to an origin (its log names the class: BizLogic #30072) and read back; a second link of it is refused.
            string sBare = Unique("Bare");
            AssertSucceeded(new GateWay.CMaster().CreateCustomCharClassMaster(new CustomCharClassMasterRequest { Token = sToken, oCustomCharClassMaster = new List<CustomCharClassMaster> { new CustomCharClassMaster { PROCESS_ID = 1, CLASS_NAME = sBare } } }));
            int iBare = Convert.ToInt32(Scalar("SELECT CLASS_ID FROM CUSTOM_CLASS_MSTR WHERE CLASS_NAME = {0}", sBare));
            // Links the bare class to object 1 of the given type through LinkClass, so each call
            // is a fresh add of the same pair.
            Func<int, ProcessResponse> LinkBare = iType => LinkClass(sToken, iType, 1, iBare);
            AssertSucceeded(LinkBare((int)CEnumerator.Modules.DOC_ORGANIZATION));
            Assert.Contains(new GateWay.CCustomProperties().GetCustomCharClassObjectLinks(Request(sToken, ("OBJECT_ID", 1), ("OBJECT_TYPE", (int)CEnumerator.Modules.DOC_ORGANIZATION))).DataList["ObjectClassLink"],
                r => Convert.ToInt32(Field(r, "CLASS_ID")) == iBare && Convert.ToInt32(Field(r, "OBJECT_TYPE")) == (int)CEnumerator.Modules.DOC_ORGANIZATION);
            // The same class on the same object and type a second time is refused, so an object
            // link is stored once per class.
            Assert.Equal((int)ReturnCode.Failure, LinkBare((int)CEnumerator.Modules.DOC_ORGANIZATION).ProcessDetails[0].ProcessStatus);
            // A type whose objects have no custom field tables (a project genealogy node) is refused with the link's own message.
            Assert.Contains("Give the object and the classes to link with it.", LinkBare((int)CEnumerator.Modules.PROJECT).ProcessDetails[0].Errors);
        }

        /// <summary>
        /// A class's characteristics are obsoleted by an edit that names the class alone (IS_OBSOLETE, no characteristic list), without
        /// an error, and its details count none in use; the class list read with a filter on the class name gives that class alone.
        /// </summary>
        [Fact]
        public void ClassIsObsoletedWithoutACharacteristicListAndListedByItsName()
        {
            string sToken = TestSession.Open(50102);
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.VIEW);
            // One characteristic is linked to a class, so that obsoleting the class has something
            // to take out of use.
            CustomCharMaster oCharacteristic = new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = Unique("Obs").Replace(" ", ""), DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 20, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer };
            AssertSucceeded(CreateCharacteristic(sToken, oCharacteristic));
            string sClass = Unique("Class");
            AssertSucceeded(new GateWay.CMaster().CreateCustomCharClassMaster(new CustomCharClassMasterRequest { Token = sToken, oCustomCharClassMaster = new List<CustomCharClassMaster> { new CustomCharClassMaster { PROCESS_ID = 1, CLASS_NAME = sClass } } }));
            int iClassId = Convert.ToInt32(Scalar("SELECT CLASS_ID FROM CUSTOM_CLASS_MSTR WHERE CLASS_NAME = {0}", sClass));
            GateWay.CCustomProperties oGateway = new GateWay.CCustomProperties();
            Func<Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster, ProcessResponse> Manage = oLink => oGateway.ManageCustomCharClassLink(
                new Wrench_DataContract.CustomProperties.CustomCharClassLinkMasterRequest { Token = sToken, customCharClassLinkMaster = new List<Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster> { oLink } });
            AssertSucceeded(Manage(new Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster { PROCESS_ID = 1, CLASS_ID = iClassId,
                customCharClassChars = new List<Wrench_DataContract.CustomProperties.CustomCharClassChars> { new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = oCharacteristic.CHAR_ID.Value, OPERATION_ID = 0 } } }));
            // The class row carries OPERATION_ID 1 and IS_OBSOLETE 1 and no characteristic list at
            // all (customCharClassChars stays null), yet the request succeeds.
            ProcessResponse oObsoleted = Manage(new Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster { PROCESS_ID = 1, CLASS_ID = iClassId, OPERATION_ID = 1, IS_OBSOLETE = 1 });
            AssertSucceeded(oObsoleted);
            Assert.Empty(oObsoleted.ProcessDetails[0].Errors);
            // CHAR_COUNT 0 after the obsolete edit: the linked characteristic no longer counts as
            // in use in the class's summary.
            Assert.Equal(0, Convert.ToInt32(Field(Assert.Single(oGateway.GetCustomClassCharLinkDetails(Request(sToken, ("CLASS_ID", iClassId))).DataList["ClassCharLinks"]), "CHAR_COUNT")));

            DataRequest oByName = Request(sToken);
            // A single EqualTo filter on CLASS_NAME, typed as a string. Since the name is unique,
            // the list is expected to hold exactly this class's id.
            oByName.filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "CLASS_NAME", PROPERTY_VALUE = sClass, OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String } };
            Assert.Equal(new[] { iClassId }, oGateway.GetCustomClassCharLinkList(oByName).DataList["ClassCharLinks"].Select(r => Convert.ToInt32(Field(r, "CLASS_ID"))));
        }

        /// <summary>Two classes linked with a document organisation in one request both give the documents' table their characteristic's field.</summary>
        [Fact]
        public void TwoClassesLinkedInOneRequestBothGiveTheirFields()
        {
            string sToken = TestSession.Open(50103);
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.VIEW);
            Grant(sToken, CEnumerator.Objects.CUSTOM_PROPERTIES, CEnumerator.Masters.Security.ADD);
            // Collects one class link per pass, so that a single object-link request below carries
            // both classes.
            List<Wrench_DataContract.CustomProperties.CustomCharClassLink> oLinks = new List<Wrench_DataContract.CustomProperties.CustomCharClassLink>();
            List<string> oFields = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                CustomCharMaster oCharacteristic = new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = Unique("Pair").Replace(" ", ""), DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 20, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer };
                AssertSucceeded(CreateCharacteristic(sToken, oCharacteristic));
                // The column name is read from CUSTOM_CHAR_MSTR rather than built from the id, to
                // be looked for later in the documents' table.
                oFields.Add(Scalar("SELECT FIELD_NAME FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = {0}", oCharacteristic.CHAR_ID.Value.ToString()).ToString());
                string sClass = Unique("Pair");
                AssertSucceeded(new GateWay.CMaster().CreateCustomCharClassMaster(new CustomCharClassMasterRequest { Token = sToken, oCustomCharClassMaster = new List<CustomCharClassMaster> { new CustomCharClassMaster { PROCESS_ID = 1, CLASS_NAME = sClass } } }));
                int iClassId = Convert.ToInt32(Scalar("SELECT CLASS_ID FROM CUSTOM_CLASS_MSTR WHERE CLASS_NAME = {0}", sClass));
                AssertSucceeded(new GateWay.CCustomProperties().ManageCustomCharClassLink(new Wrench_DataContract.CustomProperties.CustomCharClassLinkMasterRequest { Token = sToken, customCharClassLinkMaster = new List<Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster> { new Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster { PROCESS_ID = 1, CLASS_ID = iClassId,
                    customCharClassChars = new List<Wrench_DataContract.CustomProperties.CustomCharClassChars> { new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = oCharacteristic.CHAR_ID.Value, OPERATION_ID = 0 } } } } }));
                // Each class goes into the object link with OPERATION_ID 1, the same value
                // LinkClass uses.
                oLinks.Add(new Wrench_DataContract.CustomProperties.CustomCharClassLink { CLASS_ID = iClassId, OPERATION_ID = 1 });
            }
            AssertSucceeded(new GateWay.CCustomProperties().ManageCustomCharClassObjectLink(new Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMasterRequest { Token = sToken,
                classObjectLinkMaster = new List<Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMaster> { new Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMaster { PROCESS_ID = 1, OBJECT_ID = 2,
                    OBJECT_TYPE = (int)CEnumerator.Modules.DOC_ORGANIZATION, customCharClassLinks = oLinks } } }));
            foreach (string sField in oFields)
            {
                // PostgreSQL folds unquoted identifiers to lower case, so a field named CHAR_57 is
                // listed in information_schema as char_57; lower() matches that.
                Assert.NotNull(Scalar("SELECT 1 FROM information_schema.columns WHERE table_name = 'custom_doc_char_details' AND column_name = lower({0})", sField));
            }
        }

        /// <summary>SaveCustomProperties of one value on a document (object type 0), as its callers fill the schema; no revision is the current one.</summary>
        private static ReturnCode Save(CCustomProperties oCustom, int iDoc, string sField, string sValue, object oRevision = null, object oLovId = null)
        {
            // The schema comes from the class itself, so the column names set below must exist in
            // its INPUT_MAIN and INPUT_PROPERTIES tables, or the indexers throw.
            DataSet oInput = oCustom.GetSchemaSaveCustomProperties();
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["OBJECT_ID"] = iDoc;
            oRow["OBJECT_TYPE"] = 0;
            // A null revision or list entry is stored as DBNull.Value, because DataRow columns
            // cannot hold a CLR null.
            oRow["OBJECT_REV_NO"] = oRevision ?? DBNull.Value;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            oRow = oInput.Tables["INPUT_PROPERTIES"].NewRow();
            // PROCESS_ID 1 on both rows ties the property row to its main row.
            oRow["PROCESS_ID"] = 1;
            oRow["CHAR_FIELD"] = sField;
            oRow["CHAR_VALUE"] = sValue;
            oRow["LOV_ID"] = oLovId ?? DBNull.Value;
            oInput.Tables["INPUT_PROPERTIES"].Rows.Add(oRow);
            // AcceptChanges marks every added row Unchanged before the call, and the DataSet goes
            // by ref, so the method may hand back a changed one.
            oInput.AcceptChanges();
            return oCustom.SaveCustomProperties(ref oInput);
        }

        /// <summary>
        /// The custom property values SaveCustomProperties writes on documents (object type 0, table pair CUSTOM_DOC_CHAR_DETAILS)
        /// are read through GetCustomProperties, one value per document; a second save changes one in place and logs the change,
        /// a value longer than its field is refused; RemoveCustomProperties drops those of one document and leaves the
        /// other's; a removal without an object is refused with its message.
        /// </summary>
        [Fact]
        public void CustomPropertiesOfDocumentsAreReadAndRemoved()
        {
            string sToken = TestSession.Open(64100);
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.CREATE);
            // Three characteristics: a string with a size of 20 that gets plain values; a string
            // value list of size 100 (CHAR_TYPE String) that gets A4 and A3 entries; and a spare
            // one never given a value, removed at the end.
            CustomCharMaster oCharacteristic = new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = Unique("Paper").Replace(" ", ""), DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 20, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer };
            AssertSucceeded(CreateCharacteristic(sToken, oCharacteristic));
            string sField = Scalar("SELECT FIELD_NAME FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = {0}", oCharacteristic.CHAR_ID.Value.ToString()).ToString();
            CustomCharMaster oList = new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = Unique("Format").Replace(" ", ""), DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 100, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.String };
            AssertSucceeded(CreateCharacteristic(sToken, oList));
            // The list's column name is built by the same CHAR_ plus id rule that the first
            // characteristic test checks.
            string sListField = "CHAR_" + oList.CHAR_ID.Value;
            CustomCharMaster oSpare = new CustomCharMaster { PROCESS_ID = 1, CHAR_NAME = Unique("Spare").Replace(" ", ""), DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String, FIELD_SIZE = 20, CHAR_TYPE = (int)CEnumerator.DBManager.DataTypes.Integer };
            AssertSucceeded(CreateCharacteristic(sToken, oSpare));
            string sClass = Unique("PaperClass");
            AssertSucceeded(new GateWay.CMaster().CreateCustomCharClassMaster(new CustomCharClassMasterRequest { Token = sToken, oCustomCharClassMaster = new List<CustomCharClassMaster> { new CustomCharClassMaster { PROCESS_ID = 1, CLASS_NAME = sClass, INHERIT_ON_REVISE = 1 } } }));
            int iClassId = Convert.ToInt32(Scalar("SELECT CLASS_ID FROM CUSTOM_CLASS_MSTR WHERE CLASS_NAME = {0}", sClass));
            // The three characteristics are added to one class with INHERIT_ON_REVISE 1. Only the
            // list's link overrides it with 0, which the revise step near the end depends on.
            AssertSucceeded(new GateWay.CCustomProperties().ManageCustomCharClassLink(new Wrench_DataContract.CustomProperties.CustomCharClassLinkMasterRequest { Token = sToken, customCharClassLinkMaster = new List<Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster> { new Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster { PROCESS_ID = 1, CLASS_ID = iClassId, customCharClassChars = new List<Wrench_DataContract.CustomProperties.CustomCharClassChars> { new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = oCharacteristic.CHAR_ID.Value, OPERATION_ID = 0 },
                new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = oList.CHAR_ID.Value, OPERATION_ID = 0, INHERIT_ON_REVISE = 0 },
                new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = oSpare.CHAR_ID.Value, OPERATION_ID = 0 } } } } }));
            // The list's two values in the class.
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Modify);
            foreach (string sFormat in new[] { "A4", "A3" })
            {
                // Each value-list entry is added for this characteristic within this class. Modify
                // on the masters is granted just before, for this call.
                AssertSucceeded(new GateWay.CMaster().ManageCustomCharLOVMaster(new CustomCharLOVMasterRequest { Token = sToken, customCharLOVMaster = new List<CustomCharLOVMaster> { new CustomCharLOVMaster { PROCESS_ID = 1, CHAR_ID = oList.CHAR_ID, CLASS_ID = iClassId, LOV_VALUE = sFormat, LOV_DESCRIPTION = "Sheet " + sFormat, OPERATION_ID = 0 } } }));
            }
            // Returns the entry's LOV_ID as a string. Callers compare it with other query results
            // as text and parse it where an int is needed.
            Func<string, string> LovId = sFormat => Scalar("SELECT LOV_ID FROM CUSTOM_LOV_MSTR WHERE CHAR_ID = {0}::int AND LOV_VALUE = {1}", oList.CHAR_ID.Value.ToString(), sFormat).ToString();
            // A4 kept for a project (CProjects.ManageCustomCharLOVProjectLink, operations 0 and 2): that project's list shows both
            // values, another project's only A3; linked again it is refused; taken off, every project sees it again.
            CBaton oProjectBaton = ProjectTests.SignedIn(69730);
            // The project is made on a baton signed in separately, while the LOV project link
            // below goes through the gateway with the session token.
            int iOrderId = ProjectTests.CreatedProject(oProjectBaton, ProjectTests.ProjectNode(69730, oProjectBaton), Unique("P10"));
            // The A4 entry's id is looked up again on each call. The operation is passed in, so
            // the same request serves both the link and its removal.
            Func<int, ProcessResponse> ProjectLov = iOperation => new GateWay.CProjects().ManageCustomCharLOVProjectLink(new Wrench_DataContract.Projects.CustomCharLOVProjectLinkRequest { Token = sToken,
                customCharLOVProjectLinkMaster = new List<Wrench_DataContract.Projects.CustomCharLOVProjectLink> { new Wrench_DataContract.Projects.CustomCharLOVProjectLink { PROCESS_ID = 1, ORDER_ID = iOrderId,
                    customCharLOVProjectLinkLOVs = new List<Wrench_DataContract.Projects.CustomCharLOVProjectLinkLOV> { new Wrench_DataContract.Projects.CustomCharLOVProjectLinkLOV { LOV_ID = int.Parse(LovId("A4")), OPERATION_ID = iOperation } } } } });
            // Joins the LOV_VALUE of every entry the read returns for an order with "|", in the
            // order the read gives them.
            Func<int, string> Values = iOrder => string.Join("|", new GateWay.CMaster().GetCustomCharLOVMaster(new GetCustomCharLOVMasterRequest { Token = sToken, CHAR_ID = oList.CHAR_ID, CLASS_ID = iClassId, ORDER_ID = iOrder })
                .DataList["LOV"].Select(r => Field(r, "LOV_VALUE").ToString()));
            AssertSucceeded(ProjectLov(0));
            // With A4 kept for the project, that project's read gives "A3|A4". The next order id,
            // which has no link, gives "A3". Joined with a space, the pair reads "A3|A4 A3".
            Assert.Equal("A3|A4 A3", Values(iOrderId) + " " + Values(iOrderId + 1));
            Assert.Contains("A value-list entry is linked with the project already.", ProjectLov(0).ProcessDetails[0].Errors);
            AssertSucceeded(ProjectLov(2));
            // After the removal (operation 2), another order's read lists both entries again.
            Assert.Equal("A3|A4", Values(iOrderId + 1));
            // Requests that stop (no list of links given) answer with their messages.
            Assert.StartsWith("The project request stopped: ", new GateWay.CProjects().ManageCustomCharLOVProjectLink(new Wrench_DataContract.Projects.CustomCharLOVProjectLinkRequest { Token = sToken }).ProcessDetails[0].Errors[0]);
            Assert.StartsWith("The custom property request stopped: ", new GateWay.CCustomProperties().ManageCustomCharClassLink(new Wrench_DataContract.CustomProperties.CustomCharClassLinkMasterRequest { Token = sToken }).ProcessDetails[0].Errors[0]);
            new DocumentTests();
            // CCustomProperties is built on the baton the document helper signed in, so messages
            // from documents and from custom properties both land in oBaton.Messages.
            CDocument oDocument = DocumentTests.SignedIn(64101, out CBaton oBaton);
            CCustomProperties oCustom = new CCustomProperties(ref oBaton);
            // The class linked to a document organisation (ManageCustomCharClassObjectLink, DOC_ORGANIZATION: the approvers', 2);
            // ManageObjectCustomProperty, which the link runs, adds its characteristics as fields of the document table pair, the
            // list's with its entry ids (<field>_LOV_ID), and builds the views anew. The documents below are of that organisation.
            Grant(sToken, CEnumerator.Objects.CUSTOM_PROPERTIES, CEnumerator.Masters.Security.ADD);
            // Object 2 of DOC_ORGANIZATION is the organisation the documents below are given
            // through DOC_ORIGIN_TYPE "2".
            AssertSucceeded(LinkClass(sToken, (int)CEnumerator.Modules.DOC_ORGANIZATION, 2, iClassId));
            Func<string, DataSet> OfTheOrganisation = sDocNo =>
            {
                // Builds the add-document input for a given document number and sets it to the
                // organisation linked above, so its class's fields apply to the document.
                DataSet oDoc = DocumentTests.AddInput(oDocument, sDocNo);
                oDoc.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] = "2";
                return oDoc;
            };
            int[] aiDocs = new int[2];
            for (int i = 0; i < 2; i++)
            {
                DataSet oDoc = OfTheOrganisation(Unique("CP-DOC").Replace(" ", ""));
                Assert.Equal(ReturnCode.Success, oDocument.AddDocument(ref oDoc));
                // AddDocument takes the DataSet by ref and writes the new IDOC_ID into its
                // INPUT_MAIN row, where it is read back.
                aiDocs[i] = Convert.ToInt32(oDoc.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
                // Assert.True with the baton's messages joined as the failure text shows why a
                // save failed. Each document gets "A" plus its index, so "A0" and "A1".
                Assert.True(Save(oCustom, aiDocs[i], sField, "A" + i) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            }
            Func<int, string, string> Value = (iDoc, sOf) =>
            {
                DataSet oRead = null;
                // The property rows are read into table 0. DataTable.Select then picks the one
                // whose CHAR_FIELD matches. If no row has that field, the [0] index throws; a
                // removed value still reads back as an empty string.
                Assert.True(oCustom.GetCustomProperties(CEnumerator.Objects.Documents, iDoc, -1, ref oRead) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
                return oRead.Tables[0].Select("CHAR_FIELD = '" + sOf + "'")[0]["CHAR_VALUE"].ToString();
            };
            Assert.Equal("A0", Value(aiDocs[0], sField));
            Assert.Equal("A1", Value(aiDocs[1], sField));
            // A second save, naming the document's revision (BizLogic #25/#10 read its stored row), changes the value in place; a
            // revision after the document's own and a value longer than the characteristic's size are refused.
            int iRevision = Convert.ToInt32(Scalar("SELECT INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0}::int", aiDocs[1].ToString()));
            Assert.True(Save(oCustom, aiDocs[1], sField, "B1", iRevision) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("B1", Value(aiDocs[1], sField));
            // Messages are cleared before each expected refusal, so the Contains check can only
            // match a message from that call.
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, Save(oCustom, aiDocs[1], sField, "B2", iRevision + 1));
            Assert.Contains(oBaton.Messages, m => m.Message == "The input is missing or not valid.");
            oBaton.Messages.Clear();
            // 21 characters against the characteristic's FIELD_SIZE of 20. The value read
            // afterwards is still "B1", so the refused save changed nothing.
            Assert.Equal(ReturnCode.Failure, Save(oCustom, aiDocs[1], sField, new string('x', 21)));
            Assert.Equal("B1", Value(aiDocs[1], sField));
            Assert.Contains(oBaton.Messages, m => m.Message == "The value of " + oCharacteristic.CHAR_NAME + " is longer than its field.");
            // A list value is saved by its entry (BizLogic #42@CCustomProperties.ValidateSaveCustomProperties, CUSTOMPROPERTIES #2001) and shown by its display
            // text (the value, as SYS_CONFIG.FORMAT_CUST_LOV 0 makes it); a second pick, by its value (BizLogic #39), replaces it and
            // logs the change (CUSTOMPROPERTIES #18); a value the list lacks is refused.
            Assert.True(Save(oCustom, aiDocs[0], sListField, string.Empty, null, LovId("A4")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("A4", Value(aiDocs[0], sListField));
            Assert.True(Save(oCustom, aiDocs[0], sListField, "A3") == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("A3", Value(aiDocs[0], sListField));
            // Only one LOV_ID stays for the document's list field: picking A3 replaced the A4 row
            // instead of adding one beside it.
            Assert.Equal(LovId("A3"), Scalar("SELECT string_agg(LOV_ID::text, ',') FROM CUSTOM_OBJECT_CHAR_LOV_VALUES WHERE OBJECT_ID = {0}::int AND CHAR_ID = {1}::int", aiDocs[0].ToString(), oList.CHAR_ID.Value.ToString()).ToString());
            // The doubled quotes are SQL escapes for one quote, so the pattern matches text
            // reading 'A4' to 'A3' in the document's log.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DOC_OPERATION_LOG WHERE IDOC_ID = {0}::int AND DESCRIPTION LIKE '%''A4'' to ''A3''%'", aiDocs[0].ToString())));
            oBaton.Messages.Clear();
            // "A5" is not an entry of the list, so the save is refused and the value stays A3.
            Assert.Equal(ReturnCode.Failure, Save(oCustom, aiDocs[0], sListField, "A5"));
            Assert.Contains(oBaton.Messages, m => m.Message == "The value given for " + oList.CHAR_NAME + " is not in its list.");
            Assert.Equal("A3", Value(aiDocs[0], sListField));
            // The list, whose value a document holds, is not taken off the class (CUSTOMPROPERTYSETTING #2; its message goes to the
            // baton's message details, which the gateway does not hand on).
            Assert.Equal(ReturnCode.Failure, oCustom.ManageCustomCharClassLink(new Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster { CLASS_ID = iClassId,
                customCharClassChars = new List<Wrench_DataContract.CustomProperties.CustomCharClassChars> { new Wrench_DataContract.CustomProperties.CustomCharClassChars { CHAR_ID = oList.CHAR_ID.Value, OPERATION_ID = 2 } } }));
            Assert.Contains("Objects hold values of this characteristic", string.Join(" ", oBaton.Messages.MessageDetails.Select(d => d.Message.Message)));
            oBaton.Messages.Clear();
            // UpdateDocument of a document of the organisation writes the value given in its DOCUMENT_CUSTOM_PROPERTY table.
            DataSet oUpdate = oDocument.GetSchemaUpdateDocument();
            DataRow oEdit = oUpdate.Tables["INPUT_MAIN"].NewRow();
            oEdit["PROCESS_ID"] = "1";
            oEdit["IDOC_ID"] = aiDocs[1].ToString();
            oEdit["DOC_DESCRIPTION"] = "Edited with its custom property";
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(oEdit);
            // Rows.Add fills columns by position, so these values depend on the column order of
            // the schema GetSchemaUpdateDocument returns.
            oUpdate.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Add("1", aiDocs[1].ToString(), "0", sField, "C1", DBNull.Value);
            Assert.True(oDocument.UpdateDocument(oUpdate) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Its checks of the values given (MainRepository #86, ADMINISTRATION #82 with CAST(.. AS NVARCHAR)) report nothing.
            Assert.DoesNotContain(oBaton.Messages, m => m.Message.Contains("MainRepository") || m.Message.Contains("ADMINISTRATION") || m.Message.Contains("nvarchar"));
            Assert.Equal("C1", Value(aiDocs[1], sField));
            // The earlier save that took the value from A1 to B1 is logged exactly once, beside
            // the update that has just set C1.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DOC_OPERATION_LOG WHERE IDOC_ID = {0}::int AND DESCRIPTION LIKE '%''A1'' to ''B1''%'", aiDocs[1].ToString())));
            // AddDocument of a document of the organisation with a value of its class (DOCUMENT_CUSTOM_PROPERTY, OBJECT_TYPE 10 at the
            // GENO_KEY) saves it for the new document.
            DataSet oAdded = OfTheOrganisation(Unique("CP-ADD").Replace(" ", ""));
            // The new document has no IDOC_ID yet, so its value row is keyed by the organisation
            // (2) with OBJECT_TYPE 10, as the comment above says.
            oAdded.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Add(1, 2, 10, sField, "D1", DBNull.Value);
            Assert.True(oDocument.AddDocument(ref oAdded) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            string sAdded = oAdded.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
            Assert.Equal("D1", Value(int.Parse(sAdded), sField));
            // An old revision of it (REVISION_STATUS 1, below 0) keeps its own value in the revision table (CUSTOMPROPERTIES #6).
            DataSet oOld = OfTheOrganisation(oAdded.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString());
            oOld.Tables["INPUT_MAIN"].Rows[0]["REVISION_STATUS"] = 1;
            oOld.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Add(1, 2, 10, sField, "D0", DBNull.Value);
            // Any return code but Failure passes here. The value is then read straight from the
            // revision table, for a revision number below 0.
            Assert.True(oDocument.AddDocument(ref oOld) != ReturnCode.Failure, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // A column name cannot be a query parameter, so the field name is concatenated into
            // the SQL while the id is still passed as a parameter.
            Assert.Equal("D0", Scalar("SELECT " + sField + " FROM CUSTOM_DOC_CHAR_DETAILS_REV WHERE OBJECT_ID = {0}::int AND OBJECT_REV_NO < 0", sAdded).ToString());

            // Takes the object id as object, so that DBNull.Value can be passed for the refused
            // removal further down.
            Func<object, ReturnCode> Remove = oObjectId =>
            {
                DataSet oInput = oCustom.GetSchemaRemoveCustomProperties();
                DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["OBJECT_TYPE"] = 0;
                oRow["OBJECT_ID"] = oObjectId;
                oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
                return oCustom.RemoveCustomProperties(ref oInput);
            };
            Assert.True(Remove(aiDocs[0]) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Only the first document's values are removed. Its field now reads back empty, while
            // the second document keeps C1.
            Assert.Equal(string.Empty, Value(aiDocs[0], sField));
            Assert.Equal("C1", Value(aiDocs[1], sField));
            // An edit without values of the document whose values were removed passes the mandatory check.
            DataSet oPlain = oDocument.GetSchemaUpdateDocument();
            DataRow oPlainEdit = oPlain.Tables["INPUT_MAIN"].NewRow();
            oPlainEdit["PROCESS_ID"] = "1";
            oPlainEdit["IDOC_ID"] = aiDocs[0].ToString();
            oPlainEdit["DOC_DESCRIPTION"] = "Edited without custom properties";
            oPlain.Tables["INPUT_MAIN"].Rows.Add(oPlainEdit);
            Assert.True(oDocument.UpdateDocument(oPlain) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            oBaton.Messages.Clear();
            // A removal whose OBJECT_ID is DBNull is refused and leaves at least one message on
            // the baton.
            Assert.Equal(ReturnCode.Failure, Remove(DBNull.Value));
            Assert.NotEmpty(oBaton.Messages);
            // ReviseCustomProperties (the document's revise stops at BIZLOGIC #3001, so the test raises its revision): the old
            // revision's values go to the revision tables (CUSTOMPROP #3001/#3002), where GetCustomProperties reads a document (at
            // revision 0); the row and its picks move on (#1003/#1004), the list field, whose class link keeps no values on revise,
            // reset (COMMON #15); an input without its object is refused.
            Assert.True(Save(oCustom, aiDocs[1], sListField, "A4") == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // The document's revision is raised to 1 directly in DOC_INFO, so the revise treats 0
            // as the old revision.
            Query("UPDATE DOC_INFO SET INT_REV_NO = 1 WHERE IDOC_ID = {0}::int RETURNING INT_REV_NO", aiDocs[1].ToString());
            Func<object, ReturnCode> Revise = oObjectId =>
            {
                DataSet oInput = oCustom.GetSchemaReviseCustomProperties();
                // Positional values for the revise schema's INPUT_MAIN row: 1, 0 and the object
                // id, in the schema's column order.
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, 0, oObjectId);
                return oCustom.ReviseCustomProperties(ref oInput);
            };
            Assert.True(Revise(aiDocs[1]) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // GetCustomProperties reads the old revision's stored values, so both fields still
            // show C1 and A4.
            Assert.Equal("C1 A4", Value(aiDocs[1], sField) + " " + Value(aiDocs[1], sListField));
            // In the current row (OBJECT_REV_NO 1), the plain field carried C1 forward while the
            // list field was reset. coalesce turns its null into '', giving "C1|".
            Assert.Equal("C1|", Scalar("SELECT " + sField + " || '|' || coalesce(" + sListField + ", '') FROM CUSTOM_DOC_CHAR_DETAILS WHERE OBJECT_ID = {0}::int AND OBJECT_REV_NO = 1", aiDocs[1].ToString()).ToString());
            // The A4 pick is kept in the LOV revision table under the old revision 0.
            Assert.Equal(LovId("A4"), Scalar("SELECT string_agg(LOV_ID::text, ',') FROM CUSTOM_OBJECT_CHAR_LOV_VALUES_REV WHERE OBJECT_ID = {0}::int AND OBJECT_REV_NO = 0", aiDocs[1].ToString()).ToString());
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, Revise(DBNull.Value));
            Assert.Contains(oBaton.Messages, m => m.Message == "The custom property request failed: The object type or the object id is missing or not valid.");

            // A characteristic no document holds a value of is removed (RemoveCustomCharMaster): its field leaves the document table
            // pair and the views over it, which stand again without it; one that documents hold values of is refused.
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Delete);
            string sSpare = "CHAR_" + oSpare.CHAR_ID.Value;
            // Before the removal, the spare characteristic's column exists in
            // custom_object_char_details.
            Assert.NotNull(Scalar("SELECT 1 FROM information_schema.columns WHERE table_name = 'custom_object_char_details' AND column_name = lower({0})", sSpare));
            AssertSucceeded(new GateWay.CMaster().RemoveCustomCharMaster(new CustomCharMasterRequest { Token = sToken, oCustomCharMaster = new List<CustomCharMaster> { oSpare } }));
            Assert.Null(Scalar("SELECT 1 FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = {0}::int", oSpare.CHAR_ID.Value.ToString()));
            // After the removal, the column is gone from every one of the three tables named. The
            // next check shows the first characteristic's value still reads back from the table
            // that remains.
            Assert.Null(Scalar("SELECT 1 FROM information_schema.columns WHERE table_name IN ('custom_doc_char_details', 'custom_object_char_details', 'custom_object_char_details_rev') AND column_name = lower({0})", sSpare));
            Assert.Equal("C1", Scalar("SELECT " + sField + " FROM CUSTOM_OBJECT_CHAR_DETAILS WHERE OBJECT_TYPE = 0 AND OBJECT_ID = {0}::int", aiDocs[1].ToString()));
            // The first characteristic still has document values (C1 above), so its removal is
            // refused and its CUSTOM_CHAR_MSTR row stays.
            Assert.Equal((int)ReturnCode.Failure, new GateWay.CMaster().RemoveCustomCharMaster(new CustomCharMasterRequest { Token = sToken, oCustomCharMaster = new List<CustomCharMaster> { oCharacteristic } }).ProcessDetails[0].ProcessStatus);
            Assert.NotNull(Scalar("SELECT 1 FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = {0}::int", oCharacteristic.CHAR_ID.Value.ToString()));
        }

        #endregion

        #region Mail mappings

        private static DataSet MailMapping(int iTeam, int iResponse, string sSubject, params int[] aiFields)
        {
            // Builds the mail-mapping input by hand. Every column is typed as string, and values
            // go in by the position of the column names listed here.
            DataSet oInput = new DataSet();
            DataTable oMain = oInput.Tables.Add("INPUT_MAIN");
            foreach (string sColumn in new[] { "PROCESS_ID", "WF_TEAM_ID", "OBJECT_TYPE", "SUBJECT", "MESSAGE", "SUBJECT_BULK", "MESSAGE_BULK", "SOURCE_STAGE_ID", "DESTINATION_STAGE_ID", "RESPONSE", "CONTENT_TYPE", "WF_MAIL_TYPE" })
            {
                oMain.Columns.Add(sColumn);
            }
            // A team of 0 stores null, which a DataRow keeps as DBNull, for the refused case. The
            // mapping's keys are team, stage 1 to stage 2, and response.
            oMain.Rows.Add("1", iTeam == 0 ? null : iTeam.ToString(), "663", sSubject, "Body", "", "", "1", "2", iResponse.ToString(), "0", "1");
            DataTable oFields = oInput.Tables.Add("INPUT_PROPERTIES");
            oFields.Columns.Add("PROCESS_ID");
            oFields.Columns.Add("SL_NO");
            oFields.Columns.Add("FIELD_ID");
            // One field row per id, numbered from 1. Fields 66301 and 66302, for example, give
            // rows ("1","1","66301") and ("1","2","66302").
            for (int i = 0; i < aiFields.Length; i++)
            {
                oFields.Rows.Add("1", (i + 1).ToString(), aiFields[i].ToString());
            }
            return oInput;
        }

        /// <summary>A team's stage-move mail is mapped once per keys (a second save changes it and its fields), another response gets its own mapping, and removal takes a mapping with its fields.</summary>
        [Fact]
        public void MailMappingsAreSavedOncePerStageMoveAndRemoved()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(50101), ref bIdle);
            CUtility oUtility = new CUtility(ref oBaton);
            int iTeam = 50101;
            // The second call has the same team, stages and response as the first, so it changes
            // that mapping's subject and fields. Response 2 then gets a mapping of its own.
            Assert.Equal(ReturnCode.Success, oUtility.AddMailMappingDetails(MailMapping(iTeam, 1, "First [LOGIN_NAME]", 66301)));
            Assert.Equal(ReturnCode.Success, oUtility.AddMailMappingDetails(MailMapping(iTeam, 1, "Changed [LOGIN_NAME]", 66301, 66302)));
            Assert.Equal(ReturnCode.Success, oUtility.AddMailMappingDetails(MailMapping(iTeam, 2, "Rejected", 66303)));
            // Ordered by response: response 1 with the changed subject and its 2 fields, then
            // response 2, "Rejected", with 1 field. This gives "1 Changed [LOGIN_NAME] 2,2
            // Rejected 1".
            Assert.Equal("1 Changed [LOGIN_NAME] 2,2 Rejected 1", Scalar("SELECT STRING_AGG(M.RESPONSE || ' ' || M.SUBJECT || ' ' || (SELECT COUNT(*) FROM WF_TEAM_MAIL_MAPPING_PROPERTY_DTLS P WHERE P.WF_MAIL_MAPPING_ID = M.WF_MAIL_MAPPING_ID), ',' ORDER BY M.RESPONSE) FROM WF_TEAM_MAIL_MAPPING_DTLS M WHERE M.WF_TEAM_ID = {0}", iTeam.ToString()).ToString());

            // A null WF_TEAM_ID is refused, and the baton message names that column.
            Assert.NotEqual(ReturnCode.Success, oUtility.AddMailMappingDetails(MailMapping(0, 1, "No team", 66301)));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("WF_TEAM_ID"));

            // Removal is keyed like a save, here response 2, with no subject. The properties table
            // is dropped, as the removal takes no field rows.
            DataSet oRemove = MailMapping(iTeam, 2, null);
            oRemove.Tables.Remove("INPUT_PROPERTIES");
            Assert.Equal(ReturnCode.Success, oUtility.RemoveMailMappingDetails(oRemove));
            Assert.Equal("1", Scalar("SELECT STRING_AGG(CAST(RESPONSE AS varchar), ',') FROM WF_TEAM_MAIL_MAPPING_DTLS WHERE WF_TEAM_ID = {0}", iTeam.ToString()).ToString());
            // The mapping for response 1 remains, with both of its fields.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM WF_TEAM_MAIL_MAPPING_PROPERTY_DTLS P JOIN WF_TEAM_MAIL_MAPPING_DTLS M ON M.WF_MAIL_MAPPING_ID = P.WF_MAIL_MAPPING_ID WHERE M.WF_TEAM_ID = {0}", iTeam.ToString())));
        }

        #endregion

        #region Mail templates

        private static ProcessResponse ManageMailTemplate(string sToken, MailTemplateHeader oHeader, CEnumerator.Operations eDetailOperation, params int[] aiProperties)
        {
            // Every property row gets the same operation and the Standard property type. With no
            // property ids, the details list is empty.
            List<MailTemplateDetail> oDetails = aiProperties.Select(i => new MailTemplateDetail { OPERATION_ID = (int)eDetailOperation, PROPERTY_ID = i, PROPERTY_TYPE = (int)CEnumerator.PropertyType.Standard }).ToList();
            return new GateWay.CMaster().ManageMailTemplateMaster(new MailTemplateMasterRequest { Token = sToken, mailTemplateMaster = new List<MailTemplateMaster> { new MailTemplateMaster { PROCESS_ID = 1, mailTemplateHeader = oHeader, mailTemplateDetails = oDetails } } });
        }

        [Fact]
        public void MailTemplatesAreListedReadWithTheirFieldsAndChanged()
        {
            string sToken = TestSession.Open(20150);
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Read);

            string sFirst = Unique("MT"), sSecond = Unique("MT");
            int iAdd = (int)CEnumerator.Operations.ADD;
            // The first template gets properties 1 and 2, the second none. Both are for object
            // type 2.
            AssertSucceeded(ManageMailTemplate(sToken, new MailTemplateHeader { OPERATION_ID = iAdd, TEMPLATE_CODE = sFirst, TEMPLATE_DESCRIPTION = sFirst, OBJECT_TYPE = 2, SUBJECT = "Project", HEADER_MESSAGE = "Dear all" }, CEnumerator.Operations.ADD, 1, 2));
            AssertSucceeded(ManageMailTemplate(sToken, new MailTemplateHeader { OPERATION_ID = iAdd, TEMPLATE_CODE = sSecond, TEMPLATE_DESCRIPTION = sSecond, OBJECT_TYPE = 2, SUBJECT = "S", HEADER_MESSAGE = "H" }, CEnumerator.Operations.ADD));
            int iFirst = Convert.ToInt32(Scalar("SELECT TRANS_MAIL_TMPL_ID FROM TRANS_MAIL_TMPL_MSTR WHERE CODE = {0}", sFirst));

            DataResponse oList = new GateWay.CMaster().GetMailTemplateMaster(Request(sToken));
            AssertSucceeded(oList);
            List<string> oCodes = oList.DataList["TemplateHeader"].Select(r => Field(r, "TEMPLATE_CODE").ToString()).ToList();
            Assert.Contains(sFirst, oCodes);
            Assert.Contains(sSecond, oCodes);

            // A change of the subject that drops the first of the two fields.
            AssertSucceeded(ManageMailTemplate(sToken, new MailTemplateHeader { OPERATION_ID = (int)CEnumerator.Operations.MODIFY, TEMPLATE_ID = iFirst, TEMPLATE_CODE = sFirst, SUBJECT = "Changed" }, CEnumerator.Operations.DELETE, 1));
            DataResponse oDetails = new GateWay.CMaster().GetMailTemplateMaster(Request(sToken, ("MAIL_TEMPLATE_ID", iFirst)));
            Assert.Equal("Changed", Field(oDetails.DataList["TemplateHeader"].Single(), "SUBJECT").ToString());
            Assert.Equal("ORDER_DESCRIPTION", Field(oDetails.DataList["TemplateDetails"].Single(), "FIELD_NAME").ToString());

            DataResponse oFields = new GateWay.CMaster().GetMailTemplateMappingFields(Request(sToken, ("OBJECT_TYPE_ID", 2)));
            Assert.Contains(oFields.DataList["TemplateMappingFields"], r => Field(r, "FIELD_NAME").ToString() == "ORDER_NO");

            // An empty TEMPLATE_CODE is refused. The count shows that no second template was
            // stored with the first one's description.
            ProcessResponse oRefused = ManageMailTemplate(sToken, new MailTemplateHeader { OPERATION_ID = iAdd, TEMPLATE_CODE = "", TEMPLATE_DESCRIPTION = sFirst, SUBJECT = "S", HEADER_MESSAGE = "H" }, CEnumerator.Operations.ADD);
            Assert.Contains("Enter the code of the mail template.", oRefused.ProcessDetails[0].Errors);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TRANS_MAIL_TMPL_MSTR WHERE DESCRIPTION = {0}", sFirst)));

            // A module's messages saved by SaveCustomMessage are read back by GetCustomMessages in place of the bank's; none is refused.
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CUtility oUtility = new CUtility(ref oBaton);
            int iModule = (int)CEnumerator.Modules.ModuleList_Utilities;
            DataSet oCustom = new DataSet();
            // The MESSAGES table is built with typed MODULE_ID and MESSAGE_ID columns. One custom
            // text is saved as message 10 of the module.
            oCustom.Tables.Add("MESSAGES").Columns.AddRange(new[] { new DataColumn("MODULE_ID", typeof(int)), new DataColumn("MESSAGE_ID", typeof(int)), new DataColumn("MESSAGE") });
            oCustom.Tables[0].Rows.Add(iModule, 10, sFirst);
            Assert.True(oUtility.SaveCustomMessage(oCustom) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            DataSet oMessages = null;
            Assert.True(oUtility.GetCustomMessages(iModule, ref oMessages) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Rows.Find works only on a table with a primary key, so the returned MESSAGES table
            // is keyed by message id. Message 10 holds the saved text, and message 7 the text from
            // the message bank.
            Assert.Equal(sFirst, oMessages.Tables["MESSAGES"].Rows.Find(10)["MESSAGE"]);
            Assert.Equal("Give the module of the custom messages.", oMessages.Tables["MESSAGES"].Rows.Find(7)["MESSAGE"]);
            // An empty DataSet has no MESSAGES table, so the save is refused with the message
            // checked below.
            Assert.Equal(ReturnCode.Failure, oUtility.SaveCustomMessage(new DataSet()));
            Assert.Contains("Give the custom messages to save, with the id of their module.", oBaton.Messages.Select(m => m.Message));
        }

        [Fact]
        public void MailTemplateIsAddedByAnotherUserThanTheAdministratorOnlyWithTheCreateRight()
        {
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            // The admin's baton is signed in only to grant the other user a right later in this
            // test.
            new CAccessControl(ref oAdmin).ManageLogin(TestSession.Open(44171), ref bIdle);
            CBaton oUser = SecurityTests.SignedInAs(44172, out string sUser, 44172);
            string sCode = Unique("MT");
            MailTemplateMaster oTemplate = new MailTemplateMaster { PROCESS_ID = 1, mailTemplateHeader = new MailTemplateHeader { OPERATION_ID = (int)CEnumerator.Operations.ADD, TEMPLATE_CODE = sCode, TEMPLATE_DESCRIPTION = sCode, OBJECT_TYPE = 2, SUBJECT = "S", HEADER_MESSAGE = "H" } };
            // Without Create on the masters, the other user's add is refused with the right
            // message, and no template row exists afterwards.
            Assert.NotEqual(ReturnCode.Success, new CMaster(ref oUser).ManageMailTemplateMaster(oTemplate));
            Assert.Contains("You have not been given the right to add on masters objects.", oUser.Messages.Select(m => m.Message));
            Assert.Null(Scalar("SELECT TRANS_MAIL_TMPL_ID FROM TRANS_MAIL_TMPL_MSTR WHERE CODE = {0}", sCode));

            GrantOnMasterItem(oAdmin, (int)CEnumerator.Objects.Masters, sUser, (int)CEnumerator.Masters.Security.Create);
            oUser.Messages.Clear();
            // The same template object is sent again unchanged, after Create is granted to that
            // user's login.
            Assert.True(new CMaster(ref oUser).ManageMailTemplateMaster(oTemplate) == ReturnCode.Success, string.Join(" | ", oUser.Messages.Select(m => m.Message)));
            Assert.NotNull(Scalar("SELECT TRANS_MAIL_TMPL_ID FROM TRANS_MAIL_TMPL_MSTR WHERE CODE = {0}", sCode));
        }

        [Fact]
        public void DistributionListMastersAreMadeChangedAndRemoved()
        {
            string sToken = TestSession.Open(20151);
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Read, CEnumerator.Masters.Security.Create);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CMaster oMaster = new CMaster(ref oBaton);
            string sFirst = Unique("DLM"), sSecond = Unique("DLM");
            DL_Masters oFirst = new DL_Masters { PROCESS_ID = 1, DistributionListHeader = new DistributionListHeader { DIST_LIST_CODE = sFirst, DIST_LIST_DESC = sFirst },
                DistributionListUsers = new List<DistributionListUser> { new DistributionListUser { OPERATION_ID = 0, USER_ID = AdminUserId(), USER_TYPE = 0 } } };
            // A transmittal type (TRANS_TYPE_ID) is a type of the type master: the list is set on it (MASTERS #1017).
            string sType = Scalar("INSERT INTO TYPE_MSTR (TYPE_ID, TYPE_CODE, TYPE_DESC, CATEGORY) VALUES (79040, {0}, {0}, 0) ON CONFLICT (TYPE_ID) DO UPDATE SET DIST_LIST_ID = NULL RETURNING TYPE_ID", sFirst).ToString();
            DL_Masters oSecond = new DL_Masters { PROCESS_ID = 1, DistributionListHeader = new DistributionListHeader { DIST_LIST_CODE = sSecond, DIST_LIST_DESC = sSecond },
                DistributionListTransOrSubmittalTypes = new List<DistributionListTransOrSubmittalType> { new DistributionListTransOrSubmittalType { OPERATION_ID = 0, TRANS_TYPE_ID = 79040 } } };
            Assert.True(oMaster.CreateDLMaster(oFirst) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.True(oMaster.CreateDLMaster(oSecond) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // The create writes DIST_LIST_ID back into the header, and setting the list on type
            // 79040 stores that id in TYPE_MSTR.
            Assert.Equal(oSecond.DistributionListHeader.DIST_LIST_ID.ToString(), Scalar("SELECT DIST_LIST_ID FROM TYPE_MSTR WHERE TYPE_ID = 79040").ToString());
            // The member was sent by USER_ID; the list's user table stores it by LOGIN_NAME.
            Assert.Equal("ADMIN", Scalar("SELECT LOGIN_NAME FROM DISTRIBUTION_LIST_USERS WHERE DIST_LIST_ID = {0}", oFirst.DistributionListHeader.DIST_LIST_ID.ToString()));

            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oMaster.CreateDLMaster(new DL_Masters { PROCESS_ID = 1, DistributionListHeader = new DistributionListHeader { DIST_LIST_CODE = sFirst, DIST_LIST_DESC = "again" } }));
            Assert.Contains("A distribution list with this code exists already.", oBaton.Messages.Select(m => m.Message));

            oFirst.DistributionListHeader.DIST_LIST_DESC = "Changed";
            // With the users list null, the update sends no user rows, so only the description is
            // changed.
            oFirst.DistributionListUsers = null;
            // The update writes on the distribution list master section: the Edit right of the masters. A list that does not exist is refused.
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Read, CEnumerator.Masters.Security.Edit);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oMaster.UpdateDLMaster(new DL_Masters { PROCESS_ID = 1, DistributionListHeader = new DistributionListHeader { DIST_LIST_ID = 987654, DIST_LIST_CODE = sFirst, DIST_LIST_DESC = "Changed" } }));
            Assert.Contains("The distribution list does not exist.", oBaton.Messages.Select(m => m.Message));
            // The refused update against an unknown id leaves the first list's description as it
            // was created.
            Assert.Equal(sFirst, Scalar("SELECT DIST_LIST_DESC FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_CODE = {0}", sFirst));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oMaster.UpdateDLMaster(new DL_Masters { PROCESS_ID = 1, DistributionListHeader = oFirst.DistributionListHeader,
                DistributionListUsers = new List<DistributionListUser> { new DistributionListUser { OPERATION_ID = 0, USER_ID = 987654, USER_TYPE = 0 } } }));
            Assert.Contains("These users do not exist: (987654)", oBaton.Messages.Select(m => m.Message));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oMaster.UpdateDLMaster(new DL_Masters { PROCESS_ID = 1, DistributionListHeader = oFirst.DistributionListHeader,
                DistributionListTransOrSubmittalTypes = new List<DistributionListTransOrSubmittalType> { new DistributionListTransOrSubmittalType { OPERATION_ID = 0, TRANS_TYPE_ID = 987654 } } }));
            Assert.Contains("A transmittal type given does not exist.", oBaton.Messages.Select(m => m.Message));
            // Type 79040 now points at the second list. Giving it to the first in the update is
            // expected to move the type's DIST_LIST_ID there.
            oFirst.DistributionListTransOrSubmittalTypes = new List<DistributionListTransOrSubmittalType> { new DistributionListTransOrSubmittalType { OPERATION_ID = 0, TRANS_TYPE_ID = 79040 } };
            oBaton.Messages.Clear();
            Assert.True(oMaster.UpdateDLMaster(oFirst) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("Changed", Scalar("SELECT DIST_LIST_DESC FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_CODE = {0}", sFirst));
            Assert.Equal(oFirst.DistributionListHeader.DIST_LIST_ID.ToString(), Scalar("SELECT DIST_LIST_ID FROM TYPE_MSTR WHERE TYPE_ID = {0}::int", sType).ToString());
            // RemoveDLMaster is given the second list's object, whose header carries the id the
            // create filled in.
            Assert.Equal(ReturnCode.Success, oMaster.RemoveDLMaster(oSecond));
            Assert.Null(Scalar("SELECT DIST_LIST_ID FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_CODE = {0}", sSecond));
        }

        /// <summary>A user added to a DL master with ApplyChangesToAllProjects joins the distribution of each project's transmittal type that carries the list (MASTERS #129).</summary>
        [Fact]
        public void DistributionListMasterChangeIsAppliedToItsProjects()
        {
            string sToken = TestSession.Open(79640);
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Read, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            // The project is made on the same baton the DL master calls use, after Read, Create
            // and Edit are granted.
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(79640, oBaton), Unique("P15"));
            string sType = Unique("D15");
            Query("INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE) VALUES ({0}::int, {1}) RETURNING ORDER_ID", iOrderId.ToString(), sType);
            string[] asUsers = { Unique("U15"), Unique("U15") };
            // Ids of this test's own (the serial is left to the tests that take it).
            int[] aiUsers = asUsers.Select((s, i) => Convert.ToInt32(Scalar("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES ({1}::int, {0}, {0}) RETURNING USER_ID", s, (79641 + i).ToString()))).ToArray();
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oResources = ProjectTests.ResourcesInput(oProjects, iOrderId, asUsers);
            Assert.True(oProjects.ManageResource(oResources) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            CMaster oMaster = new CMaster(ref oBaton);
            DL_Masters oList = new DL_Masters { PROCESS_ID = 1, DistributionListHeader = new DistributionListHeader { DIST_LIST_CODE = sType, DIST_LIST_DESC = sType },
                DistributionListUsers = new List<DistributionListUser> { new DistributionListUser { OPERATION_ID = 0, USER_ID = aiUsers[0], USER_TYPE = 0 } } };
            Assert.True(oMaster.CreateDLMaster(oList) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            DataSet oDistribution = oProjects.GetSchemaManageTransTypeDistributionList();
            // INPUT_MAIN is filled by position with PROCESS_ID 1 and the order. The distribution
            // row below is filled by column name from the dictionary.
            oDistribution.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            DataRow oUser = oDistribution.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].NewRow();
            foreach (var oValue in new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "TRANS_TYPE_CODE", sType }, { "LOGIN_NAME", asUsers[0] }, { "DIST_LIST_ID", oList.DistributionListHeader.DIST_LIST_ID }, { "USER_TYPE", 0 }, { "USER_SL_NO", 1 }, { "NO_OF_COPIES", 1 } })
            {
                oUser[oValue.Key] = oValue.Value;
            }
            oDistribution.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Add(oUser);
            Assert.True(oProjects.AddOrderTransTypeDistributionList(oDistribution) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));

            // ApplyChangesToAllProjects YES makes the update also write to the distribution of
            // each project's transmittal type that carries this list.
            oList.DistributionListHeader.ApplyChangesToAllProjects = (int)CEnumerator.ApplyChangesToAllProjectsFun.YES;
            oList.DistributionListUsers = new List<DistributionListUser> { new DistributionListUser { OPERATION_ID = 0, USER_ID = aiUsers[1], USER_TYPE = 0 } };
            // A group added with them goes on the list and, through the project schema's group table, on the project's distribution.
            string sGroup = Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (811301, 'DL group') ON CONFLICT (GROUP_CODE) DO UPDATE SET GROUP_NAME = 'DL group' RETURNING GROUP_CODE").ToString();
            oList.DistributionListGroups = new List<DistributionListGroup> { new DistributionListGroup { OPERATION_ID = 0, GROUP_CODE = sGroup, USER_TYPE = 0 } };
            oBaton.Messages.Clear();
            Assert.True(oMaster.UpdateDLMaster(oList) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Both sides are sorted ordinally, so row order does not matter. The assertion
            // compares USER_ID values with login names, so that column is expected to hold login
            // names.
            string sDistributed = string.Join("|", TestSession.Query("SELECT USER_ID FROM ORDER_TRANS_DISTRIBUTION WHERE ORDER_ID = {0}::int", iOrderId.ToString()).Rows.Cast<DataRow>().Select(r => r[0].ToString()).OrderBy(s => s, StringComparer.Ordinal));
            Assert.True(sDistributed == string.Join("|", asUsers.OrderBy(s => s, StringComparer.Ordinal)), sDistributed + ": " + string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal(sGroup, Scalar("SELECT GROUP_CODE FROM DISTRIBUTION_LIST_GROUP WHERE DIST_LIST_ID = {0}::int", oList.DistributionListHeader.DIST_LIST_ID.ToString()).ToString());
            // The group's project entry is stored with the transmittal type code, keyed by order
            // and group code.
            Assert.Equal(sType, Scalar("SELECT TRANS_TYPE_CODE FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE ORDER_ID = {0}::int AND GROUP_CODE = {1}::int", iOrderId.ToString(), sGroup));
            // A group taken off (beside an addition, as the update's group block is written) leaves the list and the project's distribution.
            Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_NAME) VALUES (811302, 'DL group 2') ON CONFLICT DO NOTHING RETURNING GROUP_CODE");
            oList.DistributionListUsers = new List<DistributionListUser>();
            // The users list is empty, so no user changes are sent. Group 811302 is added
            // (operation 0) while sGroup is removed (operation 2) in the same update.
            oList.DistributionListGroups = new List<DistributionListGroup> { new DistributionListGroup { OPERATION_ID = 0, GROUP_CODE = "811302", USER_TYPE = 0 }, new DistributionListGroup { OPERATION_ID = 2, GROUP_CODE = sGroup } };
            Assert.True(oMaster.UpdateDLMaster(oList) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal("811302", Scalar("SELECT string_agg(GROUP_CODE::text, ',') FROM DISTRIBUTION_LIST_GROUP WHERE DIST_LIST_ID = {0}::int", oList.DistributionListHeader.DIST_LIST_ID.ToString()));
            // The removed group is gone from the project's group table as well as from the list.
            Assert.Null(Scalar("SELECT GROUP_CODE FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE ORDER_ID = {0}::int AND GROUP_CODE = {1}::int", iOrderId.ToString(), sGroup));
        }

        /// <summary>A DL master update that only takes a user off (no group or type given), applied to all projects, takes the user off the list and off the project's distribution.</summary>
        [Fact]
        public void DistributionListUpdateThatOnlyRemovesAUserTakesItOffTheListAndItsProjects()
        {
            string sToken = TestSession.Open(79650);
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Read, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(79650, oBaton), Unique("P16"));
            string sType = Unique("D16");
            Query("INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE) VALUES ({0}::int, {1}) RETURNING ORDER_ID", iOrderId.ToString(), sType);
            string[] asUsers = { Unique("U16"), Unique("U16") };
            int[] aiUsers = asUsers.Select((s, i) => Convert.ToInt32(Scalar("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES ({1}::int, {0}, {0}) RETURNING USER_ID", s, (79651 + i).ToString()))).ToArray();
            CProjects oProjects = new CProjects(ref oBaton);
            Assert.True(oProjects.ManageResource(ProjectTests.ResourcesInput(oProjects, iOrderId, asUsers)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            CMaster oMaster = new CMaster(ref oBaton);
            // Both new users go on the list at creation. The loop below puts both on the project's
            // distribution for the list's type.
            DL_Masters oList = new DL_Masters { PROCESS_ID = 1, DistributionListHeader = new DistributionListHeader { DIST_LIST_CODE = sType, DIST_LIST_DESC = sType },
                DistributionListUsers = aiUsers.Select(u => new DistributionListUser { OPERATION_ID = 0, USER_ID = u, USER_TYPE = 0 }).ToList() };
            Assert.True(oMaster.CreateDLMaster(oList) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            DataSet oDistribution = oProjects.GetSchemaManageTransTypeDistributionList();
            oDistribution.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            foreach (string sUser in asUsers)
            {
                DataRow oUser = oDistribution.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].NewRow();
                foreach (var oValue in new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "TRANS_TYPE_CODE", sType }, { "LOGIN_NAME", sUser }, { "DIST_LIST_ID", oList.DistributionListHeader.DIST_LIST_ID }, { "USER_TYPE", 0 }, { "USER_SL_NO", 1 }, { "NO_OF_COPIES", 1 } })
                {
                    oUser[oValue.Key] = oValue.Value;
                }
                oDistribution.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Add(oUser);
            }
            Assert.True(oProjects.AddOrderTransTypeDistributionList(oDistribution) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));

            oList.DistributionListHeader.ApplyChangesToAllProjects = (int)CEnumerator.ApplyChangesToAllProjectsFun.YES;
            // Only a removal of the first user is sent, with no groups or types. Each check below
            // expects a single row, the second user's login name.
            oList.DistributionListUsers = new List<DistributionListUser> { new DistributionListUser { OPERATION_ID = 2, USER_ID = aiUsers[0], USER_TYPE = 0 } };
            oBaton.Messages.Clear();
            Assert.True(oMaster.UpdateDLMaster(oList) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal(asUsers[1], Scalar("SELECT string_agg(LOGIN_NAME, ',') FROM DISTRIBUTION_LIST_USERS WHERE DIST_LIST_ID = {0}::int", oList.DistributionListHeader.DIST_LIST_ID.ToString()));
            Assert.Equal(asUsers[1], Scalar("SELECT string_agg(USER_ID, ',') FROM ORDER_TRANS_DISTRIBUTION WHERE ORDER_ID = {0}::int", iOrderId.ToString()));
        }

        #endregion

        #region Workflow teams

        /// <summary>A design of a start stage (type 1) and an end stage (type 4), linked there and back.</summary>
        private static WorkFlowDesignMaster NewDesign(string sName)
        {
            // Returns new objects on each call, so tests can change a design's lists without
            // affecting another test. Ids are not reused between stages and links: stages 1 and 2,
            // links 3 and 4.
            return new WorkFlowDesignMaster
            {
                PROCESS_ID = 1,
                wfMasterInfo = new WorkFlowDesignMasterInfo { WF_NAME = sName, FILE_ID = 0 },
                wfStageDetails = new List<WorkFlowDesignStageDetails>
                {
                    new WorkFlowDesignStageDetails { OPERATION_ID = 1, STAGE_ID = 1, STAGE_NAME = "Check", STAGE_TYPE = 1, IS_COND = 0, APPROVAL_OF_STAGE = 0, LEAD_TIME_ALLOT = 2, ACCEPTED_TEXT = "Checked" },
                    new WorkFlowDesignStageDetails { OPERATION_ID = 1, STAGE_ID = 2, STAGE_NAME = "Approve", STAGE_TYPE = 4, IS_COND = 0, APPROVAL_OF_STAGE = 0, LEAD_TIME_ALLOT = 3, ACCEPTED_TEXT = "Approved" }
                },
                wfStageLinkDetails = new List<WorkFlowDesignStageLinkDetails>
                {
                    new WorkFlowDesignStageLinkDetails { OPERATION_ID = 1, LINK_ID = 3, SOURCE_STAGE_ID = 1, DESTINATION_STAGE_ID = 2, LINK_TYPE = 0, LINK_TEXT = "Checked" },
                    new WorkFlowDesignStageLinkDetails { OPERATION_ID = 1, LINK_ID = 4, SOURCE_STAGE_ID = 2, DESTINATION_STAGE_ID = 1, LINK_TYPE = 1, LINK_TEXT = "Returned" }
                }
            };
        }

        /// <summary>Creates and releases a design through the gateway, then a team on it with ADMIN on its second stage; returns the team id.</summary>
        internal static int NewTeam(string sToken, string sName, params int[] aiOrigins)
        {
            // Workflow rights are granted on every call, so each caller can make a team without
            // its own grant.
            Grant(sToken, CEnumerator.Objects.Workflow, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete);
            WorkFlowDesignMaster oDesign = NewDesign(Unique("WF"));
            AssertSucceeded(new GateWay.CMaster().CreateWFDesignMaster(new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } }));
            // The create writes WF_ID into oDesign, so the same object serves for the release and
            // for the team's WF_ID.
            AssertSucceeded(new GateWay.CMaster().ReleaseWFDesignMaster(new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } }));
            WorkFlowTeamMaster oTeam = new WorkFlowTeamMaster
            {
                PROCESS_ID = 1,
                wfTeamMasterInfo = new WfTeamMasterInfo { WF_ID = oDesign.wfMasterInfo.WF_ID, WF_TEAM_NAME = sName },
                wfTeamStageDetails = new List<WfTeamStageDetail>
                {
                    new WfTeamStageDetail { wfTeamStageProperties = new WfTeamStageProperties { STAGE_ID = 1, OPERATION_ID = 1 }, wfTeamOriginLink = aiOrigins.Select(o => new WfTeamOriginLinkItem { ORIGIN_ID = o }).ToList() },
                    new WfTeamStageDetail { wfTeamStageProperties = new WfTeamStageProperties { STAGE_ID = 2, OPERATION_ID = 1 }, wfTeamOriginLink = aiOrigins.Select(o => new WfTeamOriginLinkItem { ORIGIN_ID = o }).ToList(), wfTeamResUsers = new List<WfTeamResUser> { new WfTeamResUser { USER_ID = AdminUserId(), OPERATION_ID = 1, SEQUENCE = 1, USER_TYPE = (int)CEnumerator.USER_TYPE.ALL } } }
                }
            };
            AssertSucceeded(new GateWay.CMaster().CreateWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { oTeam } }));
            // WF_TEAM_ID is filled in by the create on success; the AssertSucceeded just before
            // makes that the case here.
            return oTeam.wfTeamMasterInfo.WF_TEAM_ID.Value;
        }

        /// <summary>The gateway marks the read obsolete (a compile error for new callers); the host reaches it bound late, as it always has.</summary>
        private static DataResponse GetTeamDetails(string sToken, int iTeamId)
        {
            // The method is found by name at run time, so the obsolete mark is never met at
            // compile time. If it is renamed, GetMethod returns null and Invoke throws only when
            // the test runs.
            return (DataResponse)typeof(GateWay.CMaster).GetMethod("GetWFTeamDetails").Invoke(new GateWay.CMaster(), new object[] { Request(sToken, ("WF_TEAM_ID", iTeamId)) });
        }

        [Fact]
        public void WorkflowTeamIsReadBackWithItsStagesLinksAndMembers()
        {
            string sToken = TestSession.Open(20130);
            string sName = Unique("Team");
            int iTeam = NewTeam(sToken, sName);
            DataResponse oDetails = GetTeamDetails(sToken, iTeam);
            AssertSucceeded(oDetails);
            Assert.Equal(sName, Field(oDetails.DataList["WF_TEAM_MST"].Single(), "WF_TEAM_NAME").ToString());
            List<List<BaseDataType>> oStages = oDetails.DataList["WF_TEAM_STAGE_DET"];
            // Stages come back in stage order. TIME_ALLOT of the second is the LEAD_TIME_ALLOT of
            // 3 the design gave "Approve".
            Assert.Equal(new[] { "Check", "Approve" }, oStages.Select(r => Field(r, "STAGE_NAME").ToString()));
            Assert.Equal(3, Convert.ToInt32(Field(oStages[1], "TIME_ALLOT")));
            // The link texts are sorted before comparing, since the test does not rely on the
            // order of link rows.
            Assert.Equal(new[] { "Checked", "Returned" }, oDetails.DataList["WF_TEAM_LINK_DET"].Select(r => Field(r, "LINK_TEXT").ToString()).OrderBy(x => x));
            List<BaseDataType> oMember = oDetails.DataList["WF_TEAM_STAGE_RES_USERS"].Single();
            Assert.Equal("ADMIN", Field(oMember, "LOGIN_NAME").ToString());
            Assert.Equal(2, Convert.ToInt32(Field(oMember, "STAGE_ID")));
            Assert.Empty(oDetails.DataList["WF_TEAM_STAGE_ESCAL_USERS"]);

            string sSecond = Unique("Team");
            NewTeam(sToken, sSecond);
            // The team list is reached by name at run time in the same way as GetTeamDetails.
            DataResponse oList = (DataResponse)typeof(GateWay.CMaster).GetMethod("GetWFTeamList").Invoke(new GateWay.CMaster(), new object[] { Request(sToken) });
            AssertSucceeded(oList);
            List<string> oNames = oList.DataList["ListWFTeams"].Select(r => Field(r, "WF_TEAM_NAME").ToString()).ToList();
            Assert.Contains(sName, oNames);
            Assert.Contains(sSecond, oNames);

            // A team naming a link its workflow lacks is refused with its message.
            WorkFlowTeamMaster oBadLink = new WorkFlowTeamMaster
            {
                PROCESS_ID = 1,
                wfTeamMasterInfo = new WfTeamMasterInfo { WF_ID = Convert.ToInt32(Scalar("SELECT WF_ID FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}::int", iTeam.ToString())), WF_TEAM_NAME = Unique("Team") },
                wfTeamStageDetails = new List<WfTeamStageDetail> { new WfTeamStageDetail { wfTeamStageProperties = new WfTeamStageProperties { STAGE_ID = 1, OPERATION_ID = 1 } } },
                wfTeamStageLinkDetails = new List<WfTeamStageLinkDetail> { new WfTeamStageLinkDetail { LINK_ID = 99, LINK_TEXT = "Nowhere" } }
            };
            ProcessResponse oRefused = new GateWay.CMaster().CreateWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { oBadLink } });
            // SelectMany over every ProcessDetails entry finds the message whichever entry carries
            // it.
            Assert.Contains("Link 99 is not a link of the workflow.", oRefused.ProcessDetails.SelectMany(d => d.Errors));
        }

        /// <summary>Two designs: the first has a stage renamed (a row of OPERATION_ID UPDATE), is released and made obsolete; the
        /// second, not released, cannot be made obsolete and is removed.</summary>
        [Fact]
        public void WorkflowDesignIsChangedReleasedMadeObsoleteOrRemoved()
        {
            string sToken = TestSession.Open(69043);
            Grant(sToken, CEnumerator.Objects.Workflow, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete);
            WorkFlowDesignMaster oFirst = NewDesign(Unique("WF")), oSecond = NewDesign(Unique("WF"));
            // Local function wrapping one design in a request for each call below.
            WorkFlowDesignMasterRequest Designs(WorkFlowDesignMaster oDesign) => new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } };
            AssertSucceeded(new GateWay.CMaster().CreateWFDesignMaster(Designs(oFirst)));
            AssertSucceeded(new GateWay.CMaster().CreateWFDesignMaster(Designs(oSecond)));

            WorkFlowDesignStageDetails oStage = oFirst.wfStageDetails[0];
            // Only stage 1 is sent, as an UPDATE with a new name, and the link list is empty. The
            // read after shows stage 2 kept and stage 1 renamed.
            WorkFlowDesignMaster oChange = new WorkFlowDesignMaster { PROCESS_ID = 1, wfMasterInfo = oFirst.wfMasterInfo, wfStageLinkDetails = new List<WorkFlowDesignStageLinkDetails>(),
                wfStageDetails = new List<WorkFlowDesignStageDetails> { new WorkFlowDesignStageDetails { OPERATION_ID = (int)CEnumerator.Masters.Operations.UPDATE, STAGE_ID = 1, STAGE_NAME = "Check twice",
                    STAGE_TYPE = oStage.STAGE_TYPE, IS_COND = 0, APPROVAL_OF_STAGE = 0, LEAD_TIME_ALLOT = 2, ACCEPTED_TEXT = "Checked" } } };
            AssertSucceeded(new GateWay.CMaster().UpdateWFDesignMaster(Designs(oChange)));
            DataResponse oDetails = new GateWay.CMaster().GetWFDesignDetails(Request(sToken, ("WF_ID", oFirst.wfMasterInfo.WF_ID)));
            Assert.Equal(new[] { "Check twice", "Approve" }, oDetails.DataList["WF_STAGE_DET"].Select(r => Field(r, "STAGE_NAME").ToString()));

            AssertSucceeded(new GateWay.CMaster().ReleaseWFDesignMaster(Designs(oFirst)));
            AssertSucceeded(new GateWay.CMaster().ObsoleteWFDesignMaster(Designs(oFirst)));
            Assert.Contains("Only a released workflow design can be made obsolete.", new GateWay.CMaster().ObsoleteWFDesignMaster(Designs(oSecond)).ProcessDetails[0].Errors);
            AssertSucceeded(new GateWay.CMaster().RemoveWFDesignMaster(Designs(oSecond)));
            List<List<BaseDataType>> oList = new GateWay.CMaster().GetWFDesignList(Request(sToken)).DataList["ListWFDesigns"];
            // STATUS reads 2 for the design that was released and then made obsolete. The second
            // design, removed, is not listed at all.
            Assert.Equal(2, Convert.ToInt32(Field(oList.Single(r => Field(r, "WF_NAME").ToString() == oFirst.wfMasterInfo.WF_NAME), "STATUS")));
            Assert.DoesNotContain(oList, r => Field(r, "WF_NAME").ToString() == oSecond.wfMasterInfo.WF_NAME);
        }

        /// <summary>A design saved before its stages are linked (an empty link list; a gate-keeping stage with no link into it) is
        /// created, its missing links noted; it is not released so.</summary>
        [Fact]
        public void WorkflowDesignWithNoLinksYetIsCreatedButNotReleased()
        {
            string sToken = TestSession.Open(69045);
            Grant(sToken, CEnumerator.Objects.Workflow, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete);
            WorkFlowDesignMaster oDesign = NewDesign(Unique("WF"));
            oDesign.wfStageLinkDetails.Clear();
            // Stage 5 has type 3 and no link into it. The empty link list and this stage are what
            // the design is created with.
            oDesign.wfStageDetails.Add(new WorkFlowDesignStageDetails { OPERATION_ID = 1, STAGE_ID = 5, STAGE_NAME = "Gate", STAGE_TYPE = 3, IS_COND = 0, APPROVAL_OF_STAGE = 0, ACCEPTED_TEXT = "Passed" });
            WorkFlowDesignMasterRequest oRequest = new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } };
            AssertSucceeded(new GateWay.CMaster().CreateWFDesignMaster(oRequest));
            DataResponse oDetails = new GateWay.CMaster().GetWFDesignDetails(Request(sToken, ("WF_ID", oDesign.wfMasterInfo.WF_ID)));
            Assert.Equal(new[] { "Check", "Approve", "Gate" }, oDetails.DataList["WF_STAGE_DET"].Select(r => Field(r, "STAGE_NAME").ToString()));
            Assert.Empty(oDetails.DataList["WF_LINK_DET"]);
            // Release of the same request is refused; only its status is checked, against Success.
            Assert.NotEqual((int)ReturnCode.Success, new GateWay.CMaster().ReleaseWFDesignMaster(oRequest).ProcessDetails[0].ProcessStatus);
        }

        /// <summary>A design update that adds a stage with an empty name is refused with its message; one that sends no stages and adds
        /// a link between saved stages takes the link.</summary>
        [Fact]
        public void WorkflowDesignUpdateRefusesAnUnnamedStageAndTakesALinkBetweenSavedStages()
        {
            string sToken = TestSession.Open(69044);
            Grant(sToken, CEnumerator.Objects.Workflow, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete);
            WorkFlowDesignMaster oDesign = NewDesign(Unique("WF"));
            WorkFlowDesignMasterRequest Designs(WorkFlowDesignMaster oChange) => new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oChange } };
            AssertSucceeded(new GateWay.CMaster().CreateWFDesignMaster(Designs(oDesign)));

            WorkFlowDesignMaster oUnnamed = new WorkFlowDesignMaster { PROCESS_ID = 1, wfMasterInfo = oDesign.wfMasterInfo,
                wfStageDetails = new List<WorkFlowDesignStageDetails> { new WorkFlowDesignStageDetails { OPERATION_ID = (int)CEnumerator.Masters.Operations.Add, STAGE_ID = 5, STAGE_NAME = "",
                    STAGE_TYPE = 2, IS_COND = 0, APPROVAL_OF_STAGE = 0, ACCEPTED_TEXT = "Done" } } };
            // A stage added with an empty name is refused with a message covering every stage.
            Assert.Contains("Give the name of every stage.", new GateWay.CMaster().UpdateWFDesignMaster(Designs(oUnnamed)).ProcessDetails[0].Errors);

            // The stage list is empty and one link is added, from saved stage 2 back to saved
            // stage 1. Stage names are unchanged and the new link text is present.
            WorkFlowDesignMaster oLinked = new WorkFlowDesignMaster { PROCESS_ID = 1, wfMasterInfo = oDesign.wfMasterInfo, wfStageDetails = new List<WorkFlowDesignStageDetails>(),
                wfStageLinkDetails = new List<WorkFlowDesignStageLinkDetails> { new WorkFlowDesignStageLinkDetails { OPERATION_ID = (int)CEnumerator.Masters.Operations.Add, LINK_ID = 6, SOURCE_STAGE_ID = 2, DESTINATION_STAGE_ID = 1, LINK_TYPE = 0, LINK_TEXT = "Again" } } };
            AssertSucceeded(new GateWay.CMaster().UpdateWFDesignMaster(Designs(oLinked)));
            DataResponse oDetails = new GateWay.CMaster().GetWFDesignDetails(Request(sToken, ("WF_ID", oDesign.wfMasterInfo.WF_ID)));
            Assert.Equal(new[] { "Check", "Approve" }, oDetails.DataList["WF_STAGE_DET"].Select(r => Field(r, "STAGE_NAME").ToString()));
            Assert.Contains("Again", oDetails.DataList["WF_LINK_DET"].Select(r => Field(r, "LINK_TEXT").ToString()));
        }

        [Fact]
        public void WorkflowTeamReadIsRefusedForATeamIdBelowTwo()
        {
            string sToken = TestSession.Open(20131);
            Grant(sToken, CEnumerator.Objects.Workflow, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit, CEnumerator.Masters.Security.Delete);
            WorkFlowDesignMaster oDesign = NewDesign(Unique("WF"));
            // With only stage 1 left, the design is refused for having fewer than two stages.
            oDesign.wfStageDetails.RemoveAt(1);
            ProcessResponse oDesignRefused = new GateWay.CMaster().CreateWFDesignMaster(new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } });
            Assert.Contains("A workflow needs at least two stages.", oDesignRefused.ProcessDetails[0].Errors);
            DataResponse oRefused = GetTeamDetails(sToken, 1);
            Assert.Contains("Give a valid workflow team or design id", string.Join(" ", oRefused.ProcessDetails[0].Errors));
            // The refused read answers with errors and an empty DataList.
            Assert.Empty(oRefused.DataList);
        }

        /// <summary>A team's stages keep the origins they are given or are added, and an origin taken off one stage stays on the other.</summary>
        [Fact]
        public void WorkflowTeamStageOriginsAreKeptAddedAndRemovedPerStage()
        {
            string sToken = TestSession.Open(86401);
            // Creates an origin through ManageOrigin and returns the id from the first ObjectInfo
            // entry. Spaces are removed from the code.
            Func<int> NewOrigin = () => new GateWay.CMaster().ManageOrigin(new OriginMasterRequest { Token = sToken, originMaster = new List<OriginMaster> { new OriginMaster { PROCESS_ID = 1, OPERATION_ID = 1, ORIGIN_TYPE = 0, ORIGIN_CODE = Unique("O").Replace(" ", ""), ORIGIN_NAME = "Site" } } }).ObjectInfo[0].ObjectId;
            int iFirst = NewOrigin(), iSecond = NewOrigin(), iThird = NewOrigin();
            int iTeam = NewTeam(sToken, Unique("Team"), iFirst, iSecond);
            // Only stage 1 is sent: its first origin is deleted and the third added. Stage 2 is
            // left out, so its origins stay as created.
            WfTeamStageDetail oStage = new WfTeamStageDetail { wfTeamStageProperties = new WfTeamStageProperties { STAGE_ID = 1 },
                wfTeamOriginLink = new List<WfTeamOriginLinkItem> { new WfTeamOriginLinkItem { OPERATION_ID = (int)CEnumerator.Operations.Delete, ORIGIN_ID = iFirst }, new WfTeamOriginLinkItem { OPERATION_ID = (int)CEnumerator.Operations.New, ORIGIN_ID = iThird } } };
            AssertSucceeded(new GateWay.CMaster().UpdateWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { new WorkFlowTeamMaster { PROCESS_ID = 1,
                wfTeamMasterInfo = new WfTeamMasterInfo { WF_TEAM_ID = iTeam, WF_ID = Convert.ToInt32(Scalar("SELECT WF_ID FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}::int", iTeam.ToString())) }, wfTeamStageDetails = new List<WfTeamStageDetail> { oStage } } } }));
            // Stage:origin pairs sorted on both sides. Stage 1 ends with the second and third
            // origins, stage 2 keeps the first and second.
            Assert.Equal(new[] { "1:" + iSecond, "1:" + iThird, "2:" + iFirst, "2:" + iSecond }.OrderBy(s => s), GetTeamDetails(sToken, iTeam).DataList["WF_TEAM_STAGE_ORIGINS"].Select(r => Field(r, "STAGE_ID") + ":" + Field(r, "ORIGIN_ID")).OrderBy(s => s));
        }

        [Fact]
        public void MailTemplateHeaderMessageIsChangedAsText()
        {
            string sToken = TestSession.Open(86402);
            Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Read);
            string sCode = Unique("MT");
            AssertSucceeded(ManageMailTemplate(sToken, new MailTemplateHeader { OPERATION_ID = (int)CEnumerator.Operations.ADD, TEMPLATE_CODE = sCode, TEMPLATE_DESCRIPTION = sCode, OBJECT_TYPE = 2, SUBJECT = "S", HEADER_MESSAGE = "H" }, CEnumerator.Operations.ADD));
            int iTemplate = Convert.ToInt32(Scalar("SELECT TRANS_MAIL_TMPL_ID FROM TRANS_MAIL_TMPL_MSTR WHERE CODE = {0}", sCode));
            // A MODIFY with only a new header message. The property list is empty, so no detail
            // rows are sent. The message "Week-1" must read back exactly as given.
            AssertSucceeded(ManageMailTemplate(sToken, new MailTemplateHeader { OPERATION_ID = (int)CEnumerator.Operations.MODIFY, TEMPLATE_ID = iTemplate, TEMPLATE_CODE = sCode, HEADER_MESSAGE = "Week-1" }, CEnumerator.Operations.ADD));
            DataResponse oDetails = new GateWay.CMaster().GetMailTemplateMaster(Request(sToken, ("MAIL_TEMPLATE_ID", iTemplate)));
            Assert.Equal("Week-1", Field(oDetails.DataList["TemplateHeader"].Single(), "HEADER_MESSAGE").ToString());
        }

        #endregion

        /// <summary>A user other than the administrator makes a master distribution list that names no object: no project's rights are asked.</summary>
        [Fact]
        public void MasterDistributionListWithNoObjectIsMadeByAnotherUserThanTheAdministrator()
        {
            // Signs in a user other than ADMIN and calls CMaster directly on that user's baton.
            CBaton oUser = SecurityTests.SignedInAs(9803, out string sUser, 9803);
            string sName = Unique("DL");
            DistributonList oList = new DistributonList { PROCESS_ID = 1, dlHeader = new DlHeader { DL_DESC = sName, OBJECT_TYPE = (int)CEnumerator.SecurityEunm.Master, DL_TYPE = (int)CEnumerator.DistributionListType.Manual } };
            Assert.True(new CMaster(ref oUser).CreateDistributionList(oList) == ReturnCode.Success, string.Join(" | ", oUser.Messages.Select(m => m.Message)));
            // No OBJECT_ID was sent, and the row is stored with OBJECT_ID null rather than 0.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DISTRIBUTION_LIST WHERE DL_DESC = {0} AND OBJECT_ID IS NULL", sName)));
        }
    }
}
