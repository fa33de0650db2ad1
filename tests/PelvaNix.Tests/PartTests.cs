/*
 * Tests for the part gateway CPart that drive ManagePart, GetPartDetails and
 * GetPartRevisionHistory against the test database and check the results both in the responses and
 * with direct SQL through Query. Each test first opens a session with TestSession.Open, then calls
 * Prepare to build a fresh genealogy level, part type and unit, and then logs in an admin baton to
 * grant part rights on that level with GrantOnNode. Part requests go through Manage, which sends
 * one part per request and flattens the errors of every process detail into one list. The plant id
 * in miPlant is shared by all tests in the process and is created only by the first Prepare call.
 * Lifecycle steps are sent in an order the code depends on: approve before release, and release
 * before obsolete, revoke or replace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Part;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;

namespace PelvaNix.Tests
{
    /// <summary>Parts through the gateway CPart (ManagePart, GetPartDetails).</summary>
    public class PartTests
    {
        /// <summary>
        /// Plant id, 0 until the first Prepare saves a plant and makes it the user's default; later
        /// Prepare calls reuse it, and the first lifecycle test expects a part's plant row to carry
        /// this id.
        /// </summary>
        private static int miPlant;

        /// <summary>
        /// Through the entries, as on a fresh installation: a part level under the shipped parts root (CreateGenealogy, its settings
        /// from the root; a revision series given to it), a part type (master 57) and a unit (master 56) through the master engine, and once a plant (SavePlant)
        /// made ADMIN's default (UpdateUser: added, then made the default).
        /// </summary>
        internal static (int, int, int) Prepare(string sToken)
        {
            // Admin baton, logged in with the session token; its Messages are joined into the
            // failure text of the asserts that follow.
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle));
            // Parent key 3 is the parent level for the new part level. CreateGenealogy has to fill
            // in GENO_KEY on this same object, because the settings call below and the return
            // value read oLevel.GENO_KEY.Value, which throws if it is still null.
            Wrench_DataContract.Genealogy.Genealogy oLevel = new Wrench_DataContract.Genealogy.Genealogy { PARENT_GENO_KEY = 3, LEVEL_CODE = Unique("L"), LEVEL_DESCRIPTION = "Parts" };
            Assert.True(new CGenealogy(ref oAdmin).CreateGenealogy(oLevel) == CEnumerator.ReturnCode.Success, string.Join(" | ", oAdmin.Messages));
            // Its revision series (master 53, revisions A and B by ManageRevisionSeriesList), its part setting 4491 (SaveGenealogySettings).
            int iSeries = ProjectTests.AddedMaster(oAdmin, 53, ("REV_SERIES_NAME", Unique("RS")), ("USE_MINOR", "0"));
            // The result is not checked. The indexed Select numbers the revisions in list order,
            // so "A" gets INTERNAL_REV_NO 0 and "B" gets 1.
            new PelvaNix.GateWay.CMaster().ManageRevisionSeriesList(new Wrench_DataContract.Master.RevisionSeriesListMasterRequest { Token = sToken, revisionSeriesListMaster = new List<Wrench_DataContract.Master.RevisionSeriesListMaster> { new Wrench_DataContract.Master.RevisionSeriesListMaster { PROCESS_ID = 1, REV_SERIES_ID = iSeries,
                revisionSeriesList = new[] { "A", "B" }.Select((r, i) => new Wrench_DataContract.Master.RevisionSeriesListItem { OPERATION_ID = 0, INTERNAL_REV_NO = i, EXTERNAL_REV_NO = r }).ToList() } } });
            // Config 4491 is set to the new series id, which ties the level's parts to that
            // revision series; a failure shows the baton's messages.
            Assert.True(new CGenealogy(ref oAdmin).SaveGenealogySettings(new Wrench_DataContract.Genealogy.GenealogySettings { GENO_KEY = oLevel.GENO_KEY.Value, basicSettings = new List<Config> { new Config { CONFIG_ID = 4491, OPERATION_ID = 2, VALUE = iSeries } } }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oAdmin.Messages));
            // The plant and the user's default are set up only once per process, since miPlant is
            // static.
            if (miPlant == 0)
            {
                miPlant = new CMaster(ref oAdmin).SavePlant(new Wrench_DataContract.Master.Plant { PLANT_CODE = Unique("PL"), PLANT_NAME = "Main plant", IS_ACTIVE = 1 });
                // Builds a user-plant row for miPlant from an operation id and a default flag.
                Func<int, int, Wrench_DataContract.Master.UserPlants> fnPlant = (iOperation, iDefault) => new Wrench_DataContract.Master.UserPlants { OPERATION_ID = iOperation, PLANT_ID = miPlant, IS_DEFAULT = iDefault };
                // User 1 gets two rows in list order: first an Add with IS_DEFAULT 0, then an
                // Update with IS_DEFAULT 1 that makes the plant the default.
                Assert.True(new CMaster(ref oAdmin).UpdateUser(new Wrench_DataContract.Master.User { PROCESS_ID = 1, userInfo = new Wrench_DataContract.Master.UserInfo { USER_ID = 1 },
                    userPlants = new List<Wrench_DataContract.Master.UserPlants> { fnPlant((int)CEnumerator.OperationType.Add, 0), fnPlant((int)CEnumerator.OperationType.Update, 1) } }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oAdmin.Messages));
            }
            // The tuple is (level key, part type id, unit id); the part type is added to master 57
            // and the unit to master 56, each with a code from Unique.
            return (oLevel.GENO_KEY.Value, ProjectTests.AddedMaster(oAdmin, 57, ("PART_TYPE_CODE", Unique("T")), ("PART_TYPE_DESC", "Component")), ProjectTests.AddedMaster(oAdmin, 56, ("UOM_CODE", Unique("U")), ("UOM", "Each")));
        }

        /// <summary>
        /// No GrantOnNode is called here, so an otherwise complete create must fail on the user's
        /// rights on the level alone.
        /// </summary>
        [Fact]
        public void ValidPartIsRefusedByThePartRightsOfTheUserAndNotStored()
        {
            string sToken = TestSession.Open(8101);
            (int iLevel, int iType, int iUnit) = Prepare(sToken);
            // The part number is "P-" followed by the first 8 hex digits of a new GUID, so it can
            // be looked up in PART_MASTER afterwards.
            string sPartNo = "P-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            PartRequests oRequest = new PartRequests
            {
                Token = sToken,
                Part = new List<Part> { new Part { PROCESS_ID = 1, PartInfo = new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.CREATE, PART_NO = sPartNo, PART_DESC = "Shaft", GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit, APPROVAL_MODE = 0 } } }
            };

            PartResponse oCreated = new PelvaNix.GateWay.CPart().ManagePart(oRequest);
            // Collects the errors of every process detail in the response into one list.
            List<string> oErrors = oCreated.ProcessDetails.SelectMany(p => p.Errors).ToList();
            Assert.Null(oCreated.OutputCreatePart);
            Assert.Contains(oErrors, e => e.Contains("You have not been given the right to add on the genealogy level"));
            // Checks that the rights refusal is the only problem: no part type, required field or
            // number rule error may appear next to it, which shows the input itself passes
            // validation.
            Assert.DoesNotContain(oErrors, e => e.Contains("part type") || e.Contains("must be given") || e.Contains("number rules"));
            // Query fills {0} with the part number; no row means the refused create stored
            // nothing.
            Assert.Empty(Query("SELECT PART_ID FROM PART_MASTER WHERE PART_NO = {0}", sPartNo).Rows);
        }

        /// <summary>ManagePart on one part of a request, as the host sends it; answers the errors of the request.</summary>
        internal static List<string> Manage(string sToken, PartInfo oInfo, out PartResponse oResponse)
        {
            // Wraps the info as the single part of the request with PROCESS_ID 1; the response
            // comes back through the out parameter so callers can read OutputCreatePart and
            // ProcessDetails as well as the errors.
            oResponse = new PelvaNix.GateWay.CPart().ManagePart(new PartRequests { Token = sToken, Part = new List<Part> { new Part { PROCESS_ID = 1, PartInfo = oInfo } } });
            return oResponse.ProcessDetails.SelectMany(p => p.Errors).ToList();
        }

        [Fact]
        public void PartCreatedOnAGrantedLevelIsApprovedReleasedRevisedAndReadBackWithItsHistory()
        {
            string sToken = TestSession.Open(17201);
            (int iLevel, int iType, int iUnit) = Prepare(sToken);
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle));
            // Grants ADMIN nine part rights on the new level; each later step (create, edit,
            // approve, release, revise, view, reject, revoke, replace) needs one of them.
            GrantOnNode(oAdmin, iLevel, "ADMIN", (int)CEnumerator.Part.Security.CREATE, (int)CEnumerator.Part.Security.Edit, (int)CEnumerator.Part.Security.Approve, (int)CEnumerator.Part.Security.eRELEASE, (int)CEnumerator.Part.Security.Revise, (int)CEnumerator.Part.Security.PartsView, (int)CEnumerator.Part.Security.Reject, (int)CEnumerator.Part.Security.Revoke, (int)CEnumerator.Part.Security.ReplacePart);

            // Builds a create request on the prepared level, type and unit; the description is
            // "Pump " followed by the number.
            Func<string, PartInfo> fnNew = sNo => new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.CREATE, PART_NO = sNo, PART_DESC = "Pump " + sNo, GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit, APPROVAL_MODE = 0 };
            // An empty part number is refused with that exact message, and no part is returned.
            Assert.Contains("The part number must be given.", Manage(sToken, fnNew(""), out PartResponse oEmpty));
            Assert.Null(oEmpty.OutputCreatePart);
            PartInfo oUnknown = fnNew(Unique("P"));
            // Shape, source and part type are all set to 81003, which must not exist as any of
            // them. The test expects all three errors in one response, so validation reports them
            // together rather than stopping at the first one.
            oUnknown.SHAPE_ID = 81003;
            oUnknown.SOURCE_ID = 81003;
            oUnknown.PART_TYPE_ID = 81003;
            List<string> oUnknownErrors = Manage(sToken, oUnknown, out PartResponse _);
            Assert.Contains("The part type is not valid.", oUnknownErrors);
            Assert.Contains("The shape of the part is not valid.", oUnknownErrors);
            Assert.Contains("The source of the part is not valid.", oUnknownErrors);
            string sNo1 = Unique("P"), sNo2 = Unique("P");
            List<string> oErrors = Manage(sToken, fnNew(sNo1), out PartResponse oFirst);
            // The create must return an output; if it does not, the failure text shows the errors.
            Assert.True(oFirst.OutputCreatePart != null, string.Join(" | ", oErrors));
            Manage(sToken, fnNew(sNo2), out PartResponse oSecond);
            // Single asserts that each create returned exactly one part; the first part's id
            // becomes iPart and the second's iHousing.
            int iPart = oFirst.OutputCreatePart.Single().PART_ID, iHousing = oSecond.OutputCreatePart.Single().PART_ID;
            // The id is passed as a string, so the SQL casts it with ::int; the stored unit must
            // be the one given at create.
            Assert.Equal(iUnit.ToString(), Query("SELECT UOM_ID FROM PART_MASTER WHERE PART_ID = {0}::int", iPart.ToString()).Rows[0][0].ToString());
            // The first part is installed in the second (relation type 1), given as a related item of an UPDATE (OPERATION_ID 12);
            // the part itself as its related item is refused.
            PartInfo oRelate = fnNew(sNo1);
            // The create info is reused as an UPDATE of the existing part, so number, level, type
            // and unit stay as they were created.
            oRelate.OPERATION_ID = (int)CEnumerator.PartOperation.UPDATE;
            oRelate.PART_ID = iPart;
            // Sends the update with one related item (OPERATION_ID 12, relation type 1) for the
            // given part id.
            Func<int, PartResponse> fnRelate = iRelated => new PelvaNix.GateWay.CPart().ManagePart(new PartRequests { Token = sToken, Part = new List<Part> { new Part { PROCESS_ID = 1, PartInfo = oRelate,
                PartRelatedItems = new List<PartRelatedItems> { new PartRelatedItems { OPERATION_ID = 12, RELATED_PART_ID = iRelated, RELATION_TYPE = 1 } } } } });
            // Relating the part to itself is refused with that message.
            Assert.Contains("A part cannot be its own related item.", fnRelate(iPart).ProcessDetails.SelectMany(p => p.Errors));
            PartResponse oRelated = fnRelate(iHousing);
            // ProcessStatus 1 is taken as success and is required of every process detail.
            Assert.True(oRelated.ProcessDetails.All(p => p.ProcessStatus == 1), string.Join(" | ", oRelated.ProcessDetails.SelectMany(p => p.Errors)));
            // RelatedItems is a list of rows, each a list of field/value pairs; the outer Single
            // asserts that exactly one related row exists and that it points at the housing.
            Assert.Equal(iHousing.ToString(), new PelvaNix.GateWay.CPart().GetPartDetails(new GetPartDetails { Token = sToken, PART_ID = iPart }).DataList["RelatedItems"].Single().Single(x => x.FieldName == "RELATED_PART_ID").Value.ToString());

            // Approve comes before release; both must succeed, and the operation's name is put in
            // front of the errors in the failure text.
            foreach (CEnumerator.PartOperation eOperation in new[] { CEnumerator.PartOperation.APPROVE, CEnumerator.PartOperation.RELEASE })
            {
                oErrors = Manage(sToken, new PartInfo { OPERATION_ID = (int)eOperation, PART_ID = iPart }, out PartResponse oDone);
                Assert.True(oDone.ProcessDetails.All(p => p.ProcessStatus == 1), eOperation + ": " + string.Join(" | ", oErrors));
            }
            // A second release of the same part is refused as already released.
            Assert.Contains("The part is released already.", Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.RELEASE, PART_ID = iPart }, out PartResponse _));
            // The revision is kept; with no custom properties defined for parts the revise still reports it saved none.
            Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.REVISE, PART_ID = iPart }, out PartResponse _);

            // Reads the revision history of the first part after its revise.
            DataResponse oHistory = new PelvaNix.GateWay.CPart().GetPartRevisionHistory(new GetPartDetails { Token = sToken, PART_ID = iPart });
            Assert.True(oHistory.DataList != null && oHistory.DataList.Count > 0, string.Join(" | ", oHistory.ProcessDetails.SelectMany(p => p.Errors)));
            // Each history row gives its INT_REV_NO as a string.
            List<string> oRevisions = oHistory.DataList["PART_RevDetails"].Select(r => (string)r.Single(x => x.FieldName == "INT_REV_NO").Value.ToString()).ToList();
            // The rows are sorted because their order is not asserted: one revise leaves revisions
            // 0 and 1.
            Assert.Equal(new[] { "0", "1" }, oRevisions.OrderBy(r => r));
            // The second part is changed (UpdatePart's MODIFY right is the Edit right), released and made obsolete
            // (ValidateObsoletePart's RejectPart right is the Reject right); the revised first part, not released, is refused.
            PartInfo oChange = fnNew(sNo2);
            // The second part is updated with only its description changed, which later reads back
            // as "Pump housing".
            oChange.OPERATION_ID = (int)CEnumerator.PartOperation.UPDATE;
            oChange.PART_ID = iHousing;
            oChange.PART_DESC = "Pump housing";
            oErrors = Manage(sToken, oChange, out PartResponse oChanged);
            Assert.True(oChanged.ProcessDetails.All(p => p.ProcessStatus == 1), string.Join(" | ", oErrors));
            // The housing goes through approve, release and obsolete, in that order, each step
            // needing the one before it.
            foreach (CEnumerator.PartOperation eOperation in new[] { CEnumerator.PartOperation.APPROVE, CEnumerator.PartOperation.RELEASE, CEnumerator.PartOperation.OBSOLETE })
            {
                oErrors = Manage(sToken, new PartInfo { OPERATION_ID = (int)eOperation, PART_ID = iHousing }, out PartResponse oDone);
                Assert.True(oDone.ProcessDetails.All(p => p.ProcessStatus == 1), eOperation + ": " + string.Join(" | ", oErrors));
            }
            // OBSOLETED_BY stores the login name of the user who made the part obsolete, here
            // ADMIN.
            Assert.Equal("ADMIN", Query("SELECT OBSOLETED_BY FROM PART_MASTER WHERE PART_ID = {0}", iHousing.ToString()).Rows[0][0].ToString());
            // The first part was revised and not released again, so making it obsolete is refused.
            Assert.Contains("Only a released part can be made obsolete.", Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.OBSOLETE, PART_ID = iPart }, out PartResponse _));
            // A released part is revoked (ValidateRevokePart checks the part's Revoke right as CPart.ReleasePart spells it, eREVOKE on
            // Objects.ePart); the revised first part, not released, is refused.
            Manage(sToken, fnNew(Unique("P")), out PartResponse oThird);
            // A third part is created fresh so that revoke and replace run on a part with no
            // revisions.
            int iThird = oThird.OutputCreatePart.Single().PART_ID;
            // Approve and release come before revoke, which needs a released part.
            foreach (CEnumerator.PartOperation eOperation in new[] { CEnumerator.PartOperation.APPROVE, CEnumerator.PartOperation.RELEASE, CEnumerator.PartOperation.REVOKE })
            {
                oErrors = Manage(sToken, new PartInfo { OPERATION_ID = (int)eOperation, PART_ID = iThird }, out PartResponse oDone);
                Assert.True(oDone.ProcessDetails.All(p => p.ProcessStatus == 1), eOperation + ": " + string.Join(" | ", oErrors));
            }
            // REVOKED_BY stores ADMIN as the user who revoked the part.
            Assert.Equal("ADMIN", Query("SELECT REVOKED_BY FROM PART_MASTER WHERE PART_ID = {0}", iThird.ToString()).Rows[0][0].ToString());
            // The revised first part is not released, so revoking it is refused.
            Assert.Contains("Only a released part can be revoked.", Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.REVOKE, PART_ID = iPart }, out PartResponse _));
            // A released part's number is replaced (ValidateReplacePart's ReplacePart right is the part's Replace right); the
            // revised first part is refused.
            string sNewNo = Unique("P");
            // The replace gives revision 0, the new number and the current number as OLD_PART_NO,
            // which is read from PART_MASTER just before the call.
            oErrors = Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.REPLACE, PART_ID = iThird, INT_REV_NO = 0, PART_NO = sNewNo, OLD_PART_NO = Query("SELECT PART_NO FROM PART_MASTER WHERE PART_ID = {0}", iThird.ToString()).Rows[0][0].ToString() }, out PartResponse oReplaced);
            Assert.True(oReplaced.ProcessDetails.All(p => p.ProcessStatus == 1), string.Join(" | ", oErrors));
            // After the replace, GetPartDetails returns the new number for the same PART_ID.
            Assert.Equal(sNewNo, new PelvaNix.GateWay.CPart().GetPartDetails(new GetPartDetails { Token = sToken, PART_ID = iThird }).DataList["PART_DETAILS"].Single().Single(x => x.FieldName == "PART_NO").Value.ToString());
            // A part with revisions cannot have its number replaced; the first part has revisions
            // 0 and 1.
            Assert.Contains("The part has revisions, so its number cannot be replaced.", Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.REPLACE, PART_ID = iPart, PART_NO = Unique("P") }, out PartResponse _));
            // Two attached documents, one detached (OPERATION_ID 11; the Update right it asks is the Edit right granted); GetPartDetails
            // reads the other back; a document not attached is refused.
            Query("INSERT INTO PART_DOCUMENTS (PART_ID, IDOC_ID, LINK_TYPE) VALUES ({0}::int, 71351, 0), ({0}::int, 71352, 0) RETURNING PART_ID", iThird.ToString());
            // Builds a DETACH_DOCUMENT request for one document on the third part; the document
            // row uses OPERATION_ID 11 and link type 0, the link type inserted directly just
            // above.
            Func<int, Part> fnDetach = iDoc => new Part { PROCESS_ID = 1, PartInfo = new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.DETACH_DOCUMENT, PART_ID = iThird },
                PartDocuments = new List<PartDocuments> { new PartDocuments { IDOC_ID = iDoc, LINK_TYPE = 0, OPERATION_ID = 11 } } };
            // Detaches 71351, one of the two documents inserted directly into PART_DOCUMENTS.
            PartResponse oDetached = new PelvaNix.GateWay.CPart().ManagePart(new PartRequests { Token = sToken, Part = new List<Part> { fnDetach(71351) } });
            Assert.True(oDetached.ProcessDetails.All(p => p.ProcessStatus == 1), string.Join(" | ", oDetached.ProcessDetails.SelectMany(p => p.Errors)));
            // Single asserts that only one document row is left, and that it is 71352.
            Assert.Equal("71352", new PelvaNix.GateWay.CPart().GetPartDetails(new GetPartDetails { Token = sToken, PART_ID = iThird }).DataList["PART_DOCUMENTS"].Single().Single(x => x.FieldName == "IDOC_ID").Value.ToString());
            // Detaching 71351 a second time is refused because it is no longer attached.
            Assert.Contains("A document to detach is not attached to the part.", new PelvaNix.GateWay.CPart().ManagePart(new PartRequests { Token = sToken, Part = new List<Part> { fnDetach(71351) } }).ProcessDetails.SelectMany(p => p.Errors));
            DataResponse oRead = new PelvaNix.GateWay.CPart().GetPartDetails(new GetPartDetails { Token = sToken, PART_ID = iHousing });
            Assert.Equal(sNo2, oRead.DataList["PART_DETAILS"].Single().Single(x => x.FieldName == "PART_NO").Value.ToString());
            Assert.Equal("Pump housing", oRead.DataList["PART_DETAILS"].Single().Single(x => x.FieldName == "PART_DESC").Value.ToString());
            // Single asserts that the housing has exactly one plant row and that it is the shared
            // plant made the default in Prepare.
            Assert.Equal(miPlant.ToString(), oRead.DataList["Part_Plant_details"].Single().Single(x => x.FieldName == "PLANT_ID").Value.ToString());
            // The revised first part (installed in the housing, as its delete asks) is deleted (as its revise, it reports that it
            // saved no custom properties, none being defined for parts); a second delete finds no part.
            oErrors = Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.DELETE, PART_ID = iPart, INT_REV_NO = 1 }, out PartResponse _);
            // The test pins the exact error list of the delete: one message about custom
            // properties, even though the check on the next line expects the part row to be gone.
            Assert.Equal(new[] { "The part could not be deleted: Failed to save Part custom properties." }, oErrors);
            Assert.Empty(Query("SELECT PART_ID FROM PART_MASTER WHERE PART_ID = {0}", iPart.ToString()).Rows);
            // A second delete of the same part and revision finds no part.
            Assert.Contains("The part does not exist.", Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.DELETE, PART_ID = iPart, INT_REV_NO = 1 }, out PartResponse _));
        }

        /// <summary>
        /// A related item attached by an UPDATE (OPERATION_ID 12) is detached by another (13), which a second detach finds gone;
        /// GetPartDetails asked for the related items alone reads back the part's empty list, not a refusal.
        /// </summary>
        [Fact]
        public void ARelatedItemIsDetachedAndTheEmptyListIsReadBack()
        {
            string sToken = TestSession.Open(93701);
            (int iLevel, int iType, int iUnit) = Prepare(sToken);
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle));
            // Only the create, edit and view rights are granted; linking and reading related items
            // need no more than these.
            GrantOnNode(oAdmin, iLevel, "ADMIN", (int)CEnumerator.Part.Security.CREATE, (int)CEnumerator.Part.Security.Edit, (int)CEnumerator.Part.Security.PartsView);
            Func<string, PartInfo> fnNew = sNo => new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.CREATE, PART_NO = sNo, PART_DESC = "Gear " + sNo, GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit, APPROVAL_MODE = 0 };
            PartInfo oInfo = fnNew(Unique("P"));
            Manage(sToken, oInfo, out PartResponse oPart);
            Manage(sToken, fnNew(Unique("P")), out PartResponse oItem);
            // The create info of the first part is reused as its UPDATE; the id comes from the
            // create response.
            oInfo.OPERATION_ID = (int)CEnumerator.PartOperation.UPDATE;
            oInfo.PART_ID = oPart.OutputCreatePart.Single().PART_ID;
            // Sends an update with one related item pointing at the second part, using the given
            // operation (12 attaches, 13 detaches), and returns the flattened errors.
            Func<int, List<string>> fnLink = iOperation => new PelvaNix.GateWay.CPart().ManagePart(new PartRequests { Token = sToken, Part = new List<Part> { new Part { PROCESS_ID = 1, PartInfo = oInfo,
                PartRelatedItems = new List<PartRelatedItems> { new PartRelatedItems { OPERATION_ID = iOperation, RELATED_PART_ID = oItem.OutputCreatePart.Single().PART_ID, RELATION_TYPE = 1 } } } } }).ProcessDetails.SelectMany(p => p.Errors).ToList();
            // Attach, then detach, must each run with no errors; the second detach is refused
            // because the item is gone.
            Assert.Empty(fnLink(12));
            Assert.Empty(fnLink(13));
            Assert.Contains("A related item to detach is not related to the part.", fnLink(13));
            // PartProperty limits the read to the related-item node; PART_ID is cast because it is
            // stored on oInfo.
            DataResponse oRead = new PelvaNix.GateWay.CPart().GetPartDetails(new GetPartDetails { Token = sToken, PART_ID = (int)oInfo.PART_ID, PartProperty = new List<int> { (int)CEnumerator.Part.GetPartDetailNodeType.RelatedItem } });
            Assert.Empty(oRead.ProcessDetails.SelectMany(p => p.Errors));
            // The RelatedItems key is present with an empty list, and no errors are reported
            // (checked just above).
            Assert.Empty(oRead.DataList["RelatedItems"]);
        }

        /// <summary>A released part made obsolete is obsolete: a second obsolete is refused as such, and one of a part that does not exist as that.</summary>
        [Fact]
        public void AnObsoletedPartIsRefusedAsAlreadyObsolete()
        {
            string sToken = TestSession.Open(93702);
            (int iLevel, int iType, int iUnit) = Prepare(sToken);
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle));
            // Reject is among the granted rights because making a released part obsolete checks
            // it.
            GrantOnNode(oAdmin, iLevel, "ADMIN", (int)CEnumerator.Part.Security.CREATE, (int)CEnumerator.Part.Security.Approve, (int)CEnumerator.Part.Security.eRELEASE, (int)CEnumerator.Part.Security.Reject, (int)CEnumerator.Part.Security.PartsView);
            string sNo = Unique("P");
            Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.CREATE, PART_NO = sNo, PART_DESC = "Valve " + sNo, GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit, APPROVAL_MODE = 0 }, out PartResponse oCreated);
            int iPart = oCreated.OutputCreatePart.Single().PART_ID;
            // The part is approved, released and made obsolete in that order; each step must fully
            // succeed.
            foreach (CEnumerator.PartOperation eOperation in new[] { CEnumerator.PartOperation.APPROVE, CEnumerator.PartOperation.RELEASE, CEnumerator.PartOperation.OBSOLETE })
            {
                List<string> oErrors = Manage(sToken, new PartInfo { OPERATION_ID = (int)eOperation, PART_ID = iPart }, out PartResponse oDone);
                Assert.True(oDone.ProcessDetails.All(p => p.ProcessStatus == 1), eOperation + ": " + string.Join(" | ", oErrors));
            }
            // A second obsolete is refused with the already-obsolete message, not with the
            // released-only one.
            Assert.Contains("The part is already obsolete.", Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.OBSOLETE, PART_ID = iPart }, out PartResponse _));
            // 937020 is used as a part id that must not exist; that error must be the only one in
            // the list.
            Assert.Equal(new[] { "The part does not exist." }, Manage(sToken, new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.OBSOLETE, PART_ID = 937020 }, out PartResponse _));
        }

        [Fact]
        public void DocumentsAttachedByAnUpdateAreReadBackAndAnUnknownOneIsRefused()
        {
            string sToken = TestSession.Open(72600);
            (int iLevel, int iType, int iUnit) = Prepare(sToken);
            CBaton oAdmin = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oAdmin).ManageLogin(sToken, ref bIdle));
            // Create, edit and view rights are enough for attaching documents, vendors and orders
            // through updates.
            GrantOnNode(oAdmin, iLevel, "ADMIN", (int)CEnumerator.Part.Security.CREATE, (int)CEnumerator.Part.Security.Edit, (int)CEnumerator.Part.Security.PartsView);
            string sNo = Unique("P");
            // Builds a part request with the given operation; the number, level, type and unit
            // stay the same across the calls.
            Func<int, PartInfo> fnInfo = iOperation => new PartInfo { OPERATION_ID = iOperation, PART_NO = sNo, PART_DESC = "Valve", GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit, APPROVAL_MODE = 0 };
            Manage(sToken, fnInfo((int)CEnumerator.PartOperation.CREATE), out PartResponse oCreated);
            int iPart = oCreated.OutputCreatePart.Single().PART_ID;
            // Two documents are inserted straight into DOC_INFO; ON CONFLICT DO NOTHING lets a
            // rerun keep rows that already exist.
            Query("INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, DOC_STATUS, INT_REV_NO) VALUES (726001, 'D-726001', 0, 0), (726002, 'D-726002', 0, 0) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            // UpdatePart attaches the documents AttachDocument takes (OPERATION_ID 10; link type 1, which asks no delta, ECO or ECR).
            Func<int[], PartResponse> fnUpdate = aDocs => new PelvaNix.GateWay.CPart().ManagePart(new PartRequests { Token = sToken, Part = new List<Part> { new Part { PROCESS_ID = 1,
                PartInfo = new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.UPDATE, PART_ID = iPart, PART_NO = sNo, PART_DESC = "Valve", GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit },
                PartDocuments = aDocs.Select(d => new PartDocuments { IDOC_ID = d, LINK_TYPE = 1, OPERATION_ID = 10 }).ToList() } } });
            // Attaches both documents in one update.
            PartResponse oAttached = fnUpdate(new[] { 726001, 726002 });
            Assert.True(oAttached.ProcessDetails.All(p => p.ProcessStatus == 1), string.Join(" | ", oAttached.ProcessDetails.SelectMany(p => p.Errors)));
            DataResponse oRead = new PelvaNix.GateWay.CPart().GetPartDetails(new GetPartDetails { Token = sToken, PART_ID = iPart });
            // Both document ids read back, sorted because the row order is not asserted.
            Assert.Equal(new[] { "726001", "726002" }, oRead.DataList["PART_DOCUMENTS"].Select(r => r.Single(x => x.FieldName == "IDOC_ID").Value.ToString()).OrderBy(d => d));
            // A document that does not exist is refused, and the update answers the refusal (AttachDocument's is the Failure UpdatePart compares).
            PartResponse oRefused = fnUpdate(new[] { 726009 });
            // For the unknown document 726009, no process detail may report status 1, so the
            // failed attach makes the whole update fail.
            Assert.True(oRefused.ProcessDetails.All(p => p.ProcessStatus != 1));
            Assert.Contains("A document given with the part does not exist.", oRefused.ProcessDetails.SelectMany(p => p.Errors));
            // Source vendors (origins of the vendor type, ORIGIN 1) are added by OPERATION_ID 14; a row taking off a vendor the part lacks (15) is not added with them.
            Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN) VALUES (726101, 'Vendor A', 1), (726102, 'Vendor B', 1), (726103, 'Office', 0) ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            Func<(int, int)[], PartResponse> fnVendors = aVendors => new PelvaNix.GateWay.CPart().ManagePart(new PartRequests { Token = sToken, Part = new List<Part> { new Part { PROCESS_ID = 1,
                PartInfo = new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.UPDATE, PART_ID = iPart, PART_NO = sNo, PART_DESC = "Valve", GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit },
                PartSourceVendorDetails = aVendors.Select(v => new PartSourceVendorDetails { VENDOR_ID = v.Item1, OPERATION_ID = v.Item2, PRIORITY = 1, REMARKS = "" }).ToList() } } });
            // Vendor 726101 is added with operation 14, and 726102 is sent with operation 15
            // although the part does not have it.
            PartResponse oVendors = fnVendors(new[] { (726101, 14), (726102, 15) });
            Assert.True(oVendors.ProcessDetails.All(p => p.ProcessStatus == 1), string.Join(" | ", oVendors.ProcessDetails.SelectMany(p => p.Errors)));
            oRead = new PelvaNix.GateWay.CPart().GetPartDetails(new GetPartDetails { Token = sToken, PART_ID = iPart });
            // Exactly one vendor row is read back, 726101, so the operation 15 row added nothing.
            Assert.Equal(new[] { "726101" }, oRead.DataList["PartVendors"].Select(r => r.Single(x => x.FieldName == "VENDOR_ID").Value.ToString()));
            // Origin 726103 has ORIGIN 0, not the vendor type 1, so it is refused as a vendor.
            Assert.Contains("A source vendor given for the part is not a vendor.", fnVendors(new[] { (726103, 14) }).ProcessDetails.SelectMany(p => p.Errors));
            // Adding 726101 again is refused because it is already a source of the part.
            Assert.Contains("A source vendor given is already a source of the part.", fnVendors(new[] { (726101, 14) }).ProcessDetails.SelectMany(p => p.Errors));
            // Orders (projects) are linked by OPERATION_ID 20 and read back as the part's UsageInformation; an order that does not exist, or one the revision uses already, is refused.
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY) VALUES (811201, 'PRJ-811201', 'Parts', 1), (811202, 'PRJ-811202', 'Parts', 1) ON CONFLICT DO NOTHING RETURNING ORDER_ID");
            Func<int[], PartResponse> fnOrders = aOrders => new PelvaNix.GateWay.CPart().ManagePart(new PartRequests { Token = sToken, Part = new List<Part> { new Part { PROCESS_ID = 1,
                PartInfo = new PartInfo { OPERATION_ID = (int)CEnumerator.PartOperation.UPDATE, PART_ID = iPart, INT_REV_NO = 0, PART_NO = sNo, PART_DESC = "Valve", GENO_KEY = iLevel, PART_TYPE_ID = iType, UOM_ID = iUnit },
                PartOrders = aOrders.Select(o => new PartOrders { ORDER_ID = o, OPERATION_ID = 20 }).ToList() } } });
            // Links both orders to revision 0 of the part with operation 20.
            PartResponse oOrders = fnOrders(new[] { 811201, 811202 });
            Assert.True(oOrders.ProcessDetails.All(p => p.ProcessStatus == 1), string.Join(" | ", oOrders.ProcessDetails.SelectMany(p => p.Errors)));
            oRead = new PelvaNix.GateWay.CPart().GetPartDetails(new GetPartDetails { Token = sToken, PART_ID = iPart });
            // The linked orders read back under UsageInformation, sorted before comparing.
            Assert.Equal(new[] { "811201", "811202" }, oRead.DataList["UsageInformation"].Select(r => r.Single(x => x.FieldName == "ORDER_ID").Value.ToString()).OrderBy(o => o));
            // Order 811209 was not inserted, so linking it is refused.
            Assert.Contains("An order linked to the part does not exist.", fnOrders(new[] { 811209 }).ProcessDetails.SelectMany(p => p.Errors));
            // Order 811201 is already linked to this revision, so linking it again is refused.
            Assert.Contains("An order given is in use by the part already.", fnOrders(new[] { 811201 }).ProcessDetails.SelectMany(p => p.Errors));
        }
    }
}
