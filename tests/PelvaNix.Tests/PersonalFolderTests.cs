/*
 * Exercises the personal-folder gateway end to end against a live database. Each test opens a
 * session with its own number to get a token, seeds rows straight into tables such as
 * PERSONAL_FOLDER with SQL, and calls gateway operations. It then checks the returned
 * ProcessDetails statuses and error texts, the rows left in the database, or values read back
 * through GetPersonalFolderDetails. CreateRequest and Folder build one-item requests, Details
 * reads chosen property groups back as name-to-value dictionaries, and GrantFolderRights logs the
 * token in before granting rights to ADMIN. Within a test, rights and parent folders must exist
 * before a folder is created under them. Seeded folder ids are the session number with one digit
 * appended (9561 gives 95611), so no two tests seed the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Wrench_DataContract.PersonalFolder;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;

namespace PelvaNix.Tests
{
    /// <summary>Personal folders created through the gateway and read back.</summary>
    public class PersonalFolderTests
    {
        /// <summary>A folder of the administrator's own that new folders go under.</summary>
        private static void AddOwnFolder(int iFolderId)
        {
            CBaton oBaton = new CBaton();
            // The row is owned by whatever USER_ID the ADMIN login has; with no ADMIN row the
            // SELECT yields nothing and no folder is inserted.
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                // Parameter {1} fills both FOLDER_NAME and FOLDER_STRING, so a folder seeded with
                // id 95611 has the path "Mine 95611" at level 1, and children read back as "Mine
                // 95611-->child".
                Query = "INSERT INTO PERSONAL_FOLDER (FOLDER_ID, FOLDER_NAME, FOLDER_STRING, LEVEL_NUMBER, OBJECT_TYPE, VIEW_MODE, CREATED_USER_ID) " +
                        "SELECT {0}, {1}, {1}, 1, {2}, 3, USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'",
                Parameter = new List<string> { iFolderId.ToString(), "Mine " + iFolderId, ((int)CEnumerator.Objects.All).ToString() }
            } });
        }

        /// <summary>The personal folder rights (master level: create, edit, delete) granted to ADMIN, as the create and change checks read them.</summary>
        private static void GrantFolderRights(string sToken, params CEnumerator.Masters.Security[] aeMore)
        {
            // A fresh baton is logged in with the test's token, and the grants below are made
            // through that logged-in baton.
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            // The login must succeed here, or the grants that follow would run on a baton with no
            // session.
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle));
            // Create, Edit and Delete are granted on every call, so calling again with extra
            // rights repeats these three alongside the new ones.
            GrantOnMasterItem(oAdmin, (int)CEnumerator.Objects.PersonalFolder, "ADMIN", (int)CEnumerator.Masters.Security.Create, (int)CEnumerator.Masters.Security.Edit, (int)CEnumerator.Masters.Security.Delete);
            // With no extra rights passed, only the three base rights are granted.
            if (aeMore.Length > 0)
            {
                GrantOnMasterItem(oAdmin, (int)CEnumerator.Objects.PersonalFolder, "ADMIN", aeMore.Select(e => (int)e).ToArray());
            }
        }

        private static PersonalFolderCreateRequest CreateRequest(string sToken, int iParent, string sName)
        {
            // Builds a one-item create request. FOLDER_ID is left unset, the object type is All,
            // the sub type is -1 and the view mode is Details.
            return new PersonalFolderCreateRequest
            {
                Token = sToken,
                personalfolder = new List<PersonalFolder> { new PersonalFolder
                {
                    PROCESS_ID = 1,
                    personalFolderHeader = new PersonalFolderHeader
                    {
                        PARENT_FOLDER_ID = iParent, FOLDER_NAME = sName, OBJECT_TYPE = (int)CEnumerator.Objects.All, OBJECT_SUB_TYPE = -1,
                        VIEW_MODE = (int)CEnumerator.PersonalFolder.ViewMode.Details
                    }
                } }
            };
        }

        [Fact]
        public void FolderCreatedThroughTheGatewayIsReadBackWithItsPath()
        {
            // Session 9561 owns folder ids 95611 and 95612 below.
            string sToken = TestSession.Open(9561);
            GrantFolderRights(sToken);
            // The parent must exist before the create, or the new folder has no parent to go
            // under.
            AddOwnFolder(95611);

            // The create succeeds only because GrantFolderRights ran first.
            ProcessResponse oCreated = new GateWay.CPersonalFolder().PersonalFolderCreate(CreateRequest(sToken, 95611, "Reports 95611"));
            // The status of the last process detail decides success; on failure every error is
            // joined with " | " into the assertion message.
            Assert.True(oCreated.ProcessDetails.Last().ProcessStatus == 1, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));
            // ObjectInfo must hold exactly one entry, the id of the folder just created.
            int iFolderId = oCreated.ObjectInfo.Single().ObjectId;
            // A user's first folder goes under the seeded system folder 16, Smart Folder.
            ProcessResponse oTop = new GateWay.CPersonalFolder().PersonalFolderCreate(CreateRequest(sToken, 16, "Top 95611"));
            Assert.True(oTop.ProcessDetails.Last().ProcessStatus == 1, string.Join(" | ", oTop.ProcessDetails.SelectMany(d => d.Errors)));

            // FOLDER_ID is sent as a long, and property group 2 is the one returned as
            // PERSONAL_FOLDER_HEADER.
            DataRequest oRequest = new DataRequest { Token = sToken };
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "FOLDER_ID", PROPERTY_VALUE = (long)iFolderId });
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "FETCH_MODE", PROPERTY_VALUE = 1L });
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "PERSONAL_FOLDER_PROPERTIES", PROPERTY_VALUE = JArray.FromObject(new[] { 2 }) });
            DataResponse oRead = new GateWay.CPersonalFolder().GetPersonalFolderDetails(oRequest);
            Assert.True(oRead.ProcessDetails.Last().ProcessStatus == 1, string.Join(" | ", oRead.ProcessDetails.SelectMany(d => d.Errors)));
            // Each header field becomes a name-to-value entry; Single requires exactly one header
            // row.
            Dictionary<string, object> oHeader = oRead.DataList["PERSONAL_FOLDER_HEADER"].Single().ToDictionary(x => x.FieldName, x => (object)x.Value);
            Assert.Equal("Reports 95611", oHeader["FOLDER_NAME"].ToString());
            Assert.Equal("95611", oHeader["PARENT_FOLDER_ID"].ToString());
            // The path is the parent's "Mine 95611" joined to the new name by "-->", which gives
            // "Mine 95611-->Reports 95611".
            Assert.Equal("Mine 95611-->Reports 95611", oHeader["FOLDER_STRING"].ToString());
            // The level is one more than the parent's seeded level of 1, which gives 2.
            Assert.Equal("2", oHeader["LEVEL_NUMBER"].ToString());

            // Copying asks the right CanCopyPersonalFolder, the copy right of personal folders: refused without it, nothing is copied; with it, the folder is copied.
            AddOwnFolder(95612);
            // The copy item names only the folder to copy and its destination, the second seeded
            // folder 95612.
            PersonalFolderCopyRequest oCopy = new PersonalFolderCopyRequest { Token = sToken,
                personalfolder = new List<PersonalFolder> { new PersonalFolder { PROCESS_ID = 1, personalFolderHeader = new PersonalFolderHeader { FOLDER_ID = iFolderId, PARENT_FOLDER_ID = 95612 } } } };
            ProcessResponse oCopied = new GateWay.CPersonalFolder().PersonalFolderCopy(oCopy);
            // At this point ADMIN holds Create, Edit and Delete but not Copy, so the copy fails
            // with status -1.
            Assert.Equal(-1, oCopied.ProcessDetails.Last().ProcessStatus);
            Assert.Contains(oCopied.ProcessDetails.Last().Errors, e => e.StartsWith("You have not been given the right to copy on "));
            // A refused copy reports no object.
            Assert.Empty(oCopied.ObjectInfo);
            // Only the original folder carries this name, so the count stays 1.
            Assert.Equal("1", TestSession.Scalar("SELECT COUNT(*) FROM PERSONAL_FOLDER WHERE FOLDER_NAME = 'Reports 95611'").ToString());
            // Copy is granted on top of the three base rights before the same request is sent
            // again.
            GrantFolderRights(sToken, CEnumerator.Masters.Security.Copy);
            oCopied = new GateWay.CPersonalFolder().PersonalFolderCopy(oCopy);
            Assert.True(oCopied.ProcessDetails.Last().ProcessStatus == 1, string.Join(" | ", oCopied.ProcessDetails.SelectMany(d => d.Errors)));
            // The original plus its copy under 95612 give a count of 2 folders with this name.
            Assert.Equal("2", TestSession.Scalar("SELECT COUNT(*) FROM PERSONAL_FOLDER WHERE FOLDER_NAME = 'Reports 95611'").ToString());
            // Into a folder that does not exist the copy is refused with its text (PersonalFolder 16@CPersonalFolder.ValidateCopyPersonalFolder, which had none).
            oCopy.personalfolder[0].personalFolderHeader.PARENT_FOLDER_ID = 95619;
            // The parent 95619 was never seeded.
            oCopied = new GateWay.CPersonalFolder().PersonalFolderCopy(oCopy);
            Assert.Contains("The folder to copy, or the folder to copy it into, was not found among your folders.", oCopied.ProcessDetails.Last().Errors);
        }
            [Fact]
        public void DetailsRequestWithoutFetchModeIsRefused()
        {
            // No folder rights are granted in this test; it checks only the read request.
            string sToken = TestSession.Open(9562);
            AddOwnFolder(95621);
            // The request carries no FETCH_MODE, and that absence is what is refused.
            DataRequest oRequest = new DataRequest { Token = sToken };
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "FOLDER_ID", PROPERTY_VALUE = 95621L });
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "PERSONAL_FOLDER_PROPERTIES", PROPERTY_VALUE = JArray.FromObject(new[] { 2 }) });
            DataResponse oRead = new GateWay.CPersonalFolder().GetPersonalFolderDetails(oRequest);
            // The refusal comes back as status -1 with an error naming the fetch mode.
            Assert.Equal(-1, oRead.ProcessDetails.Last().ProcessStatus);
            Assert.Contains(oRead.ProcessDetails.Last().Errors, e => e.Contains("fetch mode"));
            // A refused read returns no header table at all.
            Assert.False(oRead.DataList.ContainsKey("PERSONAL_FOLDER_HEADER"));
            // The folder levels (property 10) refuse a fetch mode of -1 (PF 38, which had no text).
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "FETCH_MODE", PROPERTY_VALUE = -1L });
            // Index 1 is the PERSONAL_FOLDER_PROPERTIES entry, since FOLDER_ID was added first and
            // FETCH_MODE was just appended third. The property is switched to the folder levels
            // group 10.
            oRequest.objectProperties[1].PROPERTY_VALUE = JArray.FromObject(new[] { 10 });
            oRead = new GateWay.CPersonalFolder().GetPersonalFolderDetails(oRequest);
            Assert.Contains("The fetch mode of the folder levels is not valid.", oRead.ProcessDetails.Last().Errors);
        }

        [Fact]
        public void FolderRulesAreRefusedWhenMissingOrOnAnAutomaticallyGeneratedFolder()
        {
            // Open, Scalar and Query here come through the static import of TestSession.
            string sToken = Open(69281);
            AddOwnFolder(692811);
            GateWay.CPersonalFolder oGateway = new GateWay.CPersonalFolder();
            // The rules are attached to the existing seeded folder 692811.
            PersonalFolder oRules = Folder(1, 692811);
            oRules.personalFolderRules = new List<PersonalFolderRule> { new PersonalFolderRule { OPERATION_ID = (int)CEnumerator.Operation.Property, SL_NO = 1,
                OPERATOR = 1, PROPERTY_ID = 1, PROPERTY_TYPE = (int)CEnumerator.FolderRuleType.Regular, PROPERTY_VALUE = "A" } };
            // On an ordinary folder this single property rule passes validation.
            AssertSucceeded(oGateway.ValidateMangePersonalFolderRule(new PersonalFolderCreateRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oRules } }));

            Scalar("UPDATE PERSONAL_FOLDER SET OBJECT_TYPE = {0}, OBJECT_SUB_TYPE = {1} WHERE FOLDER_ID = 692811 RETURNING FOLDER_ID",
                ((int)CEnumerator.Objects.FOLDER).ToString(), ((int)CEnumerator.ObjectSubType.AutoGeneratedFolders).ToString());
            ProcessResponse oAutomatic = oGateway.ValidateMangePersonalFolderRule(new PersonalFolderCreateRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oRules } });
            Assert.Contains("The rules of an automatically generated folder cannot be changed.", oAutomatic.ProcessDetails.SelectMany(d => d.Errors));
            // Saving them (ManagePersonalFolderRule, as an update does) stops at the same refusal and writes no rule.
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            // This calls the business CPersonalFolder directly on the logged-in baton, skipping
            // the gateway.
            Assert.Equal(CEnumerator.ReturnCode.Failure, new CPersonalFolder(ref oBaton).ManagePersonalFolderRule(oRules));
            // No criteria row exists for the folder, so the refusal wrote nothing.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM PERSONAL_FOLDER_CRITERIA WHERE FOLDER_ID = 692811")));
            // The folder is still automatically generated here. Contains is used, so the
            // missing-rules text only has to appear among whatever errors come back.
            oRules.personalFolderRules.Clear();
            ProcessResponse oNone = oGateway.ValidateMangePersonalFolderRule(new PersonalFolderCreateRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oRules } });
            Assert.Contains("The rules of the personal folder are missing.", oNone.ProcessDetails.SelectMany(d => d.Errors));
        }

        /// <summary>The rules of a folder not yet created (no FOLDER_ID) pass their check, default-property rules too (CPersonalFolder.ValidateMangePersonalFolderRule).</summary>
        [Fact]
        public void RulesOfANewFolderAreValidated()
        {
            // A null FOLDER_ID marks a folder that is not stored yet.
            PersonalFolder oRules = Folder(1, null);
            // A default-property rule is referenced only by PF_CRITERIA_ID, with no property or
            // value.
            oRules.personalFolderRules = new List<PersonalFolderRule> { new PersonalFolderRule { OPERATION_ID = (int)CEnumerator.Operation.DefaultProperty, SL_NO = 1, PF_CRITERIA_ID = 1 } };
            // No folder rights are granted first; the check passes on the session's token alone.
            AssertSucceeded(new GateWay.CPersonalFolder().ValidateMangePersonalFolderRule(new PersonalFolderCreateRequest { Token = Open(17083), personalfolder = new List<PersonalFolder> { oRules } }));
        }

        /// <summary>
        /// Unlike CreateRequest, this sets FOLDER_ID, so it can address an existing folder. The
        /// parent and name default to null, and no OPERATION_ID is set.
        /// </summary>
        private static PersonalFolder Folder(int iProcess, int? iFolderId, int? iParentId = null, string sName = null)
        {
            return new PersonalFolder
            {
                PROCESS_ID = iProcess,
                personalFolderHeader = new PersonalFolderHeader
                {
                    FOLDER_ID = iFolderId, PARENT_FOLDER_ID = iParentId, FOLDER_NAME = sName, OBJECT_TYPE = (int)CEnumerator.Objects.All, OBJECT_SUB_TYPE = -1,
                    VIEW_MODE = (int)CEnumerator.PersonalFolder.ViewMode.Details
                }
            };
        }

        /// <summary>
        /// Reads with fetch mode 1 and the given property groups, and requires success. Each
        /// DataList table becomes a list of rows keyed by table name; for example, Details(token,
        /// id, 2) yields "PERSONAL_FOLDER_HEADER" with one row.
        /// </summary>
        private static Dictionary<string, List<Dictionary<string, object>>> Details(string sToken, int iFolderId, params int[] aiProperties)
        {
            DataResponse oRead = new GateWay.CPersonalFolder().GetPersonalFolderDetails(Request(sToken, ("FOLDER_ID", (long)iFolderId), ("FETCH_MODE", 1L),
                ("PERSONAL_FOLDER_PROPERTIES", JArray.FromObject(aiProperties))));
            AssertSucceeded(oRead);
            return oRead.DataList.ToDictionary(t => t.Key, t => t.Value.Select(r => r.ToDictionary(f => f.FieldName, f => (object)f.Value)).ToList());
        }

        /// <summary>
        /// In a batch after a folder created, an item whose OPERATION_ID no operation defines is refused with its message and a
        /// failure, not the status of the item before it (ManagePersonalFolder).
        /// </summary>
        [Fact]
        public void BatchItemOfAnUnknownOperationIsRefusedWithAFailure()
        {
            // GrantFolderRights is needed here only for the valid create item.
            string sToken = Open(9563);
            GrantFolderRights(sToken);
            // Both items go under folder 16 with names made unique by Unique, so reruns do not
            // collide on names.
            PersonalFolder oCreate = Folder(1, null, 16, Unique("Top")), oUnknown = Folder(2, null, 16, Unique("Other"));
            oCreate.personalFolderHeader.OPERATION_ID = (int)CEnumerator.PersonalFolder.Operations.Create;
            // 99 is the OPERATION_ID that no operation defines.
            oUnknown.personalFolderHeader.OPERATION_ID = 99;
            PersonalFolderReponse oResponse = new GateWay.CPersonalFolder().ManagePersonalFolder(new PersonalFolderRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oCreate, oUnknown } });
            // ProcessDetails are read by position, with index 0 for the first item and index 1 for
            // the second.
            Assert.True(oResponse.ProcessDetails[0].ProcessStatus == 1, string.Join(" | ", oResponse.ProcessDetails[0].Errors));
            Assert.Equal(-1, oResponse.ProcessDetails[1].ProcessStatus);
            // Assert.Single requires the unknown item to carry exactly this one error.
            Assert.Equal("The operation of the personal folder item is not known.", Assert.Single(oResponse.ProcessDetails[1].Errors));
        }

        [Fact]
        public void FoldersAreManagedPublishedLinkedAndRemovedThroughTheGateway()
        {
            string sToken = Open(17001);
            GrantFolderRights(sToken);
            string sName = Unique("Top");
            GateWay.CPersonalFolder oGateway = new GateWay.CPersonalFolder();
            // 170011 is the seeded parent of the top folder.
            AddOwnFolder(170011);
            PersonalFolder oTopFolder = Folder(1, null, 170011, sName);
            ProcessResponse oTop = oGateway.PersonalFolderCreate(new PersonalFolderCreateRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oTopFolder } });
            AssertSucceeded(oTop);
            int iTop = oTop.ObjectInfo.Single().ObjectId;
            // In one batch, "Team" is created under the top folder, and the top folder itself
            // (FOLDER_ID iTop) has its view mode switched to Table by an update.
            PersonalFolder oCreate = Folder(1, null, iTop, "Team"), oTable = Folder(2, iTop);
            oCreate.personalFolderHeader.OPERATION_ID = (int)CEnumerator.PersonalFolder.Operations.Create;
            oTable.personalFolderHeader.OPERATION_ID = (int)CEnumerator.PersonalFolder.Operations.Update;
            oTable.personalFolderHeader.VIEW_MODE = (int)CEnumerator.PersonalFolderViewMode.Table;
            PersonalFolderReponse oMulti = oGateway.ManagePersonalFolder(new PersonalFolderRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oCreate, oTable } });
            // Every item in the batch must have status 1.
            oMulti.ProcessDetails.ForEach(d => Assert.True(d.ProcessStatus == 1, string.Join(" | ", d.Errors)));
            // Only the create item yields an entry in OutputCreatePersonalFolder, so there is
            // exactly one.
            int iChild = oMulti.OutputCreatePersonalFolder.Single().FOLDER_ID;
            Assert.Equal("Mine 170011-->" + sName, Details(sToken, iTop, 2)["PERSONAL_FOLDER_HEADER"].Single()["FOLDER_STRING"].ToString());
            // The child's path extends the top folder's path by "-->Team".
            Assert.Equal("Mine 170011-->" + sName + "-->Team", Details(sToken, iChild, 2)["PERSONAL_FOLDER_HEADER"].Single()["FOLDER_STRING"].ToString());

            PersonalFolder oRename = Folder(1, iChild);
            oRename.personalFolderHeader.FOLDER_NAME = "Team 2";
            oRename.personalFolderHeader.VIEW_MODE = (int)CEnumerator.PersonalFolderViewMode.Table;
            AssertSucceeded(oGateway.PersonalFolderUpdate(new PersonalFolderUpdateRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oRename } }));

            string sUser = Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'").ToString();
            PersonalFolder oPublish = Folder(1, iChild);
            // Publishes the child to ADMIN with property 3 set to 1.
            oPublish.personalFolderPublish = new List<PersonalFolderPublish> { new PersonalFolderPublish { OBJECT_TYPE = (int)CEnumerator.PersonalFolder.PersonalFolderNodeType.Users, OBJECT_ID = Convert.ToInt32(sUser),
                objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = 3L, PROPERTY_VALUE = 1L } } } };
            AssertSucceeded(oGateway.PersonalFoldePublish(new PersonalFolderPublishRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oPublish } }));
            // No user has id -5, so the same request sent again is refused.
            oPublish.personalFolderPublish[0].OBJECT_ID = -5;
            ProcessResponse oNoUser = oGateway.PersonalFoldePublish(new PersonalFolderPublishRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oPublish } });
            Assert.Contains("The user the folder is to be published to was not found.", oNoUser.ProcessDetails.SelectMany(d => d.Errors));
            // Extended to the folders under it, the top folder's publish reports PublishChild's refusal (its statements are not written) as partial.
            PersonalFolder oExtend = Folder(1, iTop);
            oExtend.personalFolderPublish = new List<PersonalFolderPublish> { new PersonalFolderPublish { OBJECT_TYPE = (int)CEnumerator.PersonalFolder.PersonalFolderNodeType.Users, OBJECT_ID = Convert.ToInt32(sUser),
                objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = 3L, PROPERTY_VALUE = 1L } } } };
            // RETURNING GROUP_CODE yields the new group's code, which is used as the publish
            // target.
            int iGroup = Convert.ToInt32(Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_NAME) VALUES ({0}) RETURNING GROUP_CODE", Unique("Group")));
            oExtend.personalFolderPublish.Add(new PersonalFolderPublish { OBJECT_TYPE = (int)CEnumerator.PersonalFolder.PersonalFolderNodeType.Groups, OBJECT_ID = iGroup,
                objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = 3L, PROPERTY_VALUE = 0L } } });
            // One folder item gives one process detail, and Single requires exactly that.
            ProcessDetail oExtended = oGateway.PersonalFoldePublish(new PersonalFolderPublishRequest { Token = sToken, extentToChild = true, personalfolder = new List<PersonalFolder> { oExtend } }).ProcessDetails.Single();
            // The status must be PartialSuccess itself, not Success.
            Assert.True(oExtended.ProcessStatus == (int)CEnumerator.ReturnCode.PartialSuccess, string.Join(" | ", oExtended.Errors));
            // The group publication (52) is written, and a folder made under the top one inherits it (CPersonalFolder.PersonalFolderCreate); an unknown group is refused.
            ProcessResponse oUnder = oGateway.PersonalFolderCreate(CreateRequest(sToken, iTop, Unique("Under")));
            AssertSucceeded(oUnder);
            // Property group 6 returns the published groups as PERSONAL_FOLDER_PUBLISHED_GROUP,
            // with one row for the new group.
            Assert.Equal(iGroup.ToString(), Details(sToken, iTop, 6)["PERSONAL_FOLDER_PUBLISHED_GROUP"].Single()["GROUP_CODE"].ToString());
            Assert.Equal(iGroup.ToString(), Details(sToken, oUnder.ObjectInfo.Single().ObjectId, 6)["PERSONAL_FOLDER_PUBLISHED_GROUP"].Single()["GROUP_CODE"].ToString());
            // Dropping the user entry leaves only the group entry, whose OBJECT_ID becomes the
            // unknown -5.
            oExtend.personalFolderPublish.RemoveAt(0);
            oExtend.personalFolderPublish[0].OBJECT_ID = -5;
            ProcessResponse oNoGroup = oGateway.PersonalFoldePublish(new PersonalFolderPublishRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oExtend } });
            Assert.Contains("The group the folder is to be published to was not found.", oNoGroup.ProcessDetails.SelectMany(d => d.Errors));
            PersonalFolder oLink = Folder(1, iChild);
            // Objects 1 and 2 are linked to the child.
            oLink.personalFolderLink = new List<PersonalFolderLink> { new PersonalFolderLink { OBJECT_ID = 1 }, new PersonalFolderLink { OBJECT_ID = 2 } };
            AssertSucceeded(oGateway.PersonalFolderObjectLink(new PersonalFolderCreateLinkeRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oLink } }));
            oLink.personalFolderLink.RemoveAt(0);
            AssertSucceeded(oGateway.PersonalFolderObjectDeLink(new PersonalFolderRemoveLinkRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oLink } }));
            // ON CONFLICT DO NOTHING lets reruns keep the rows seeded earlier; RETURNING makes the
            // statement a query.
            Query("INSERT INTO CUSTOM_LOV_MSTR (LOV_ID, CHAR_ID, LOV_VALUE) VALUES (685011, 1, 'Red'), (685012, 1, 'Blue') ON CONFLICT DO NOTHING RETURNING LOV_ID");
            PersonalFolder oValues = Folder(1, iChild);
            oValues.personalFolderCustomCharacteristics = new List<PersonalFolderCustomCharacteristic> { new PersonalFolderCustomCharacteristic { LOV_ID = 685011 }, new PersonalFolderCustomCharacteristic { LOV_ID = 685012 } };
            AssertSucceeded(oGateway.PersonalFolderLinkCustomCharacteristic(new PersonalFolderLinkCustomCharacteristicRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oValues } }));
            // After 685011 is removed from the list, the de-link acts on 685012, so only 685011
            // stays linked.
            oValues.personalFolderCustomCharacteristics.RemoveAt(0);
            AssertSucceeded(oGateway.PersonalFolderDeLinkCustomCharacteristic(new PersonalFolderDeLinkCustomCharacteristicRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oValues } }));
            // The list is now 685012 plus 685019, and 685019 was never seeded.
            oValues.personalFolderCustomCharacteristics.Add(new PersonalFolderCustomCharacteristic { LOV_ID = 685019 });
            ProcessResponse oNoValue = oGateway.PersonalFolderLinkCustomCharacteristic(new PersonalFolderLinkCustomCharacteristicRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oValues } });
            Assert.Contains("A custom characteristic value given does not exist.", oNoValue.ProcessDetails.SelectMany(d => d.Errors));

            // A rule saved past its check (SKIP_VALIDATION, as CMaster.CreateUserGroupMaster skips it for a publish) is read back with its value's text (PF #21), and the publisher (PF #127).
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // The rule is saved through the business class, which needs a logged-in baton.
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            PersonalFolder oRule = Folder(1, iChild);
            // SKIP_VALIDATION = 1 asks the save to skip the rule check.
            oRule.personalFolderHeader.SKIP_VALIDATION = 1;
            oRule.personalFolderRules = new List<PersonalFolderRule> { new PersonalFolderRule { OPERATION_ID = (int)PF_OPERATION.ADD, OPERATOR = 1, PROPERTY_ID = 1,
                PROPERTY_TYPE = (int)CEnumerator.FolderRuleType.RuleProperty, PROPERTY_VALUE = "Red", PROPERTY_KEY_VALUE = new List<string> { "685011" } } };
            // Any result except Failure is accepted.
            Assert.NotEqual(CEnumerator.ReturnCode.Failure, new CPersonalFolder(ref oBaton).ManagePersonalFolderRule(oRule));

            // Groups 2, 3, 4, 5, 9 and 11 are read together. The asserts below name the tables
            // they return, each expected with one row.
            Dictionary<string, List<Dictionary<string, object>>> oRead = Details(sToken, iChild, 2, 3, 4, 5, 9, 11);
            Assert.Equal("Red", oRead["PERSONAL_FOLDER_RULE_DETAILS"].Single()["LOV_VALUE"].ToString());
            Assert.Equal(sUser, oRead["PUBLISHER_INFO"].Single()["PUBLISHED_USER_ID"].ToString());
            Assert.Equal("Team 2", oRead["PERSONAL_FOLDER_HEADER"].Single()["FOLDER_NAME"].ToString());
            Assert.Equal(sUser, oRead["PERSONAL_FOLDER_PUBLISHED_USER"].Single()["USER_ID"].ToString());
            Assert.Equal("1", oRead["PERSONAL_FOLDER_OBJECTS"].Single()["OBJECT_ID"].ToString());
            Assert.Equal("685011", oRead["PERSONAL_FOLDER_CUSTOMLOV_DETAILS"].Single()["LOV_ID"].ToString());

            AssertSucceeded(oGateway.PersonalFolderHide(new PersonalFolderHideRequest { Token = sToken, personalfolder = new List<PersonalFolder> { Folder(1, iChild) } }));
            // The structure is read for object type All, whose level rows list the visible folder
            // ids.
            DataResponse oTree = oGateway.GetPersonalFolderStructure(Request(sToken, ("OBJECT_TYPE", (long)CEnumerator.Objects.All)));
            List<string> oSeen = oTree.DataList["PERSONAL_FOLDER_LEVEL_INFO"].Select(r => Field(r, "FOLDER_ID").ToString()).ToList();
            Assert.Contains(iTop.ToString(), oSeen);
            // The top folder is still listed while its hidden child is not.
            Assert.DoesNotContain(iChild.ToString(), oSeen);
            AssertSucceeded(oGateway.PersonalFolderUnHide(new PersonalFolderUnHideRequest { Token = sToken, personalfolder = new List<PersonalFolder> { Folder(1, iChild) } }));
            oTree = oGateway.GetPersonalFolderStructure(Request(sToken, ("OBJECT_TYPE", (long)CEnumerator.Objects.All)));
            Assert.Contains(iChild.ToString(), oTree.DataList["PERSONAL_FOLDER_LEVEL_INFO"].Select(r => Field(r, "FOLDER_ID").ToString()));
            ProcessResponse oShown = oGateway.PersonalFolderUnHide(new PersonalFolderUnHideRequest { Token = sToken, personalfolder = new List<PersonalFolder> { Folder(1, iChild) } });
            Assert.Contains("The personal folder is not hidden.", oShown.ProcessDetails.SelectMany(d => d.Errors));

            // Deleting the top folder also removes its child, and the query below finds neither
            // id.
            AssertSucceeded(oGateway.PersonalFolderDelete(new PersonalFolderRemoveRequest { Token = sToken, personalfolder = new List<PersonalFolder> { Folder(1, iTop) } }));
            Assert.Empty(Query("SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID IN ({0}, {1})", iTop.ToString(), iChild.ToString()).Rows);
            // The folder is already gone, so a second delete reports it as missing.
            ProcessResponse oAgain = oGateway.PersonalFolderDelete(new PersonalFolderRemoveRequest { Token = sToken, personalfolder = new List<PersonalFolder> { Folder(1, iTop) } });
            Assert.Contains(oAgain.ProcessDetails.SelectMany(d => d.Errors), e => e.Contains("missing"));
        }

        /// <summary>A folder counts its items on a custom rule as on a system one: either rule goes with the count (CPersonalFolder.ValidateCreatePersonalFolder).</summary>
        [Fact]
        public void FolderWithACountOnACustomRuleIsCreated()
        {
            string sToken = Open(17081);
            // The create rights are needed for the folder made under folder 16.
            GrantFolderRights(sToken);
            // Seeds custom criterion 170812 for the Document object type; {0}::int casts the text
            // parameter to an integer.
            Query("INSERT INTO PERSONAL_FOLDER_CUSTOM_CRITERIA (CUST_CRITERIA_ID, OBJECT_TYPE, CUST_CRITERIA_NAME, RULE_INTERNAL) VALUES (170812, {0}::int, 'Open items', '1=1') ON CONFLICT DO NOTHING RETURNING CUST_CRITERIA_ID",
                ((int)CEnumerator.Objects.Document).ToString());
            PersonalFolderCreateRequest oCreate = CreateRequest(sToken, 16, Unique("Counted"));
            oCreate.personalfolder[0].personalFolderHeader.OBJECT_TYPE = (int)CEnumerator.Objects.Document;
            // The sub type is null, not the -1 that CreateRequest sets.
            oCreate.personalfolder[0].personalFolderHeader.OBJECT_SUB_TYPE = null;
            oCreate.personalfolder[0].personalFolderHeader.CUST_CRITERIA_ID = 170812;
            // COUNT_REQURIED = 1 asks for the count, tied here to the custom criterion instead of
            // a system one.
            oCreate.personalfolder[0].personalFolderHeader.COUNT_REQURIED = 1;
            ProcessResponse oCreated = new GateWay.CPersonalFolder().PersonalFolderCreate(oCreate);
            AssertSucceeded(oCreated);
            Dictionary<string, object> oHeader = Details(sToken, oCreated.ObjectInfo.Single().ObjectId, 2)["PERSONAL_FOLDER_HEADER"].Single();
            // Both values are compared at once as a tuple, so a mismatch shows both fields.
            Assert.Equal(("170812", "1"), (oHeader["CUST_CRITERIA_ID"].ToString(), oHeader["COUNT_REQURIED"].ToString()));
        }

        /// <summary>Custom characteristic values that do not exist are not linked to a folder, also when none of them exists (CPersonalFolder.ValidateLinkPersonalFolderCustomCharacteristic).</summary>
        [Fact]
        public void OnlyMissingCustomValuesAreNotLinkedToAFolder()
        {
            string sToken = Open(17082);
            GrantFolderRights(sToken);
            AddOwnFolder(170821);
            ProcessResponse oCreated = new GateWay.CPersonalFolder().PersonalFolderCreate(CreateRequest(sToken, 170821, Unique("Values")));
            AssertSucceeded(oCreated);
            int iFolderId = oCreated.ObjectInfo.Single().ObjectId;
            PersonalFolder oValues = Folder(1, iFolderId);
            // LOV 170829 is never seeded, so none of the given values exists.
            oValues.personalFolderCustomCharacteristics = new List<PersonalFolderCustomCharacteristic> { new PersonalFolderCustomCharacteristic { LOV_ID = 170829 } };
            ProcessResponse oRefused = new GateWay.CPersonalFolder().PersonalFolderLinkCustomCharacteristic(new PersonalFolderLinkCustomCharacteristicRequest { Token = sToken, personalfolder = new List<PersonalFolder> { oValues } });
            Assert.Contains("A custom characteristic value given does not exist.", oRefused.ProcessDetails.SelectMany(d => d.Errors));
            // Group 4 returns PERSONAL_FOLDER_CUSTOMLOV_DETAILS, which stays empty because nothing
            // was linked.
            Assert.Empty(Details(sToken, iFolderId, 4)["PERSONAL_FOLDER_CUSTOMLOV_DETAILS"]);
        }

        /// <summary>The rule text of a folder whose object type is not found (one not stored yet) is built from no rules and throws nothing (CPersonalFolder.validateRuleText).</summary>
        [Fact]
        public void RuleTextOfAFolderWithNoObjectTypeTakesNoRules()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // Unlike the other tests, the result of this login is not asserted.
            new CAccessControl(ref oBaton).ManageLogin(Open(10749), ref bIdle);
            // With FOLDER_ID null, no stored folder supplies an object type.
            PersonalFolder oFolder = Folder(1, null);
            // The only rule is an IF condition with no property.
            oFolder.personalFolderRules = new List<PersonalFolderRule> { new PersonalFolderRule { SL_NO = 1, OPERATION_ID = (int)CEnumerator.RuleConditions.IF } };
            string sRule = string.Empty;
            // The result is UNINITIALIZED rather than an exception; sRule is passed by ref and
            // would receive the built text.
            Assert.Equal(CEnumerator.ReturnCode.UNINITIALIZED, new CPersonalFolder(ref oBaton).validateRuleText(oFolder, ref sRule));
        }
    }
}
