/*
 * Exercises genealogy levels against the database through CGenealogy, with one test also going
 * through CDocument. Each test first opens a session for a login id of its own. It seeds root
 * GENEALOGY rows with direct SQL at keys taken from that id, for example login 9581 and root
 * 95811, so that tests don't meet on the shared tables. It then creates, moves, copies, imports,
 * removes and configures levels, and checks the results through CGenealogy's read methods and
 * through direct SQL in TestSession. A refusal shows up as a message on the CBaton that the
 * CGenealogy was built on, so the asserts print or search that baton's Messages.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Genealogy;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>Genealogy levels created under a parent level and read back.</summary>
    public class GenealogyTests
    {
        /// <summary>
        /// Opens a token for the login id, runs ManageLogin on a new baton, and builds the
        /// CGenealogy on that same baton. The baton is handed back so that the caller can read the
        /// messages later calls add to it. Every test that uses it calls it before any CGenealogy
        /// method.
        /// </summary>
        private static CGenealogy Open(int iLoginId, out CBaton oBaton)
        {
            string sToken = TestSession.Open(iLoginId);
            oBaton = new CBaton();
            bool bIdle = false;
            // The login has to succeed before the CGenealogy is built, because the CGenealogy is
            // constructed on the baton ManageLogin was run on. The value left in bIdle is not
            // read.
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            return new CGenealogy(ref oBaton);
        }

        /// <summary>A root level of task genealogy, as an installation has before levels are added under it.</summary>
        private static void AddRoot(int iGenoKey)
        {
            // A separate baton is used here, so any message from this insert stays off the baton
            // the tests assert on.
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                // The {0}, {1} and {2} markers are filled from Parameter in order. The root gets
                // level 1, object TASK and the code "ROOT" plus its key, for example ROOT95811, so
                // codes differ from root to root. Level 1 is what makes a level created under it
                // level 2.
                Query = "INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES ({0}, {1}, 1, {2}, 'Root')",
                Parameter = new List<string> { iGenoKey.ToString(), ((int)CEnumerator.Objects.TASK).ToString(), "ROOT" + iGenoKey }
            } });
        }

        [Fact]
        public void LevelCreatedUnderAParentIsListedAndReadBack()
        {
            CBaton oBaton;
            // Login 9581 with root 95811; the key of each test's root is its login id followed by
            // one more digit.
            CGenealogy oGenealogy = Open(9581, out oBaton);
            AddRoot(95811);

            // GENO_KEY is left unset. CreateGenealogy writes the new key back into oLevel, and the
            // list check and the details request below read it from there.
            Genealogy oLevel = new Genealogy { PARENT_GENO_KEY = 95811, LEVEL_CODE = "civil", LEVEL_DESCRIPTION = "Civil works" };
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oLevel, false));
            // The messages are joined into the failure text, so a failed run shows what CGenealogy
            // said.
            Assert.True(oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));

            DataRequest oList = new DataRequest();
            // The list is filtered on OBJECT_TYPE TASK, the same object AddRoot gives the root, so
            // the new level is among the rows returned.
            oList.objectProperties.Add(new ObjectProperty { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = (int)CEnumerator.Objects.TASK });
            DataResponse oListed = new DataResponse();
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.GetGenealogyList(oList, ref oListed));
            // Each row arrives as a list of BaseDataType fields; keying it by FieldName allows
            // lookups by column name.
            List<Dictionary<string, object>> oRows = oListed.DataList["GENEALOGY_LIST"].Select(r => r.ToDictionary(x => x.FieldName, x => (object)x.Value)).ToList();
            // Both sides are compared as strings, so the check does not depend on the numeric type
            // the response gives the key.
            Assert.Contains(oRows, r => r["GENO_KEY"].ToString() == oLevel.GENO_KEY.ToString() && r["PARENT_GENO_KEY"].ToString() == "95811");

            DataRequest oDetails = new DataRequest();
            oDetails.objectProperties.Add(new ObjectProperty { PROPERTY = "GENO_KEY", PROPERTY_VALUE = oLevel.GENO_KEY.Value });
            DataResponse oRead = new DataResponse();
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.GetGenealogyDetails(oDetails, ref oRead));
            Dictionary<string, object> oRow = oRead.DataList["GENEALOGY_DETAILS"].Single().ToDictionary(x => x.FieldName, x => (object)x.Value);
            // The code was given as "civil" and comes back upper-cased.
            Assert.Equal("CIVIL", oRow["LEVEL_CODE"].ToString());
            Assert.Equal("Civil works", oRow["LEVEL_DESCRIPTION"].ToString());
            // The level number is the parent's plus one: the root is level 1, so the new level is
            // 2.
            Assert.Equal("2", oRow["LEVEL_NUMBER"].ToString());
        }

        [Fact]
        public void DuplicateCodeUnderTheSameParentIsRefusedAndNotStored()
        {
            CBaton oBaton;
            // Login 9582 with root 95821.
            CGenealogy oGenealogy = Open(9582, out oBaton);
            AddRoot(95821);
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(new Genealogy { PARENT_GENO_KEY = 95821, LEVEL_CODE = "DUP", LEVEL_DESCRIPTION = "First" }, false));

            // The code is stored upper-cased, so another spelling of it is the same code.
            Genealogy oSecond = new Genealogy { PARENT_GENO_KEY = 95821, LEVEL_CODE = "dup", LEVEL_DESCRIPTION = "Second" };
            // Same parent and same code once upper-cased, so the second create is refused.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oSecond, false));
            // A refused create writes no key back into the object it was given.
            Assert.Null(oSecond.GENO_KEY);
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("already exists"));
            CBaton oReader = new CBaton();
            DataSet oWhere = null;
            // MakeParm fills a where-set for PARENT_GENO_KEY = 95821, starting from a null DataSet
            // passed by ref.
            Wrench_SQLBank.CSQLManager.MakeParm(ref oWhere, "PARENT_GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, "95821");
            // Only the first level stands under the root; the refused one left no row.
            Assert.Equal(1, new CDBManager(ref oReader).GetRowCount("GENEALOGY", "GENO_KEY", oWhere));
        }

        [Fact]
        public void LevelIsRenamedMovedAndRemovedButNotWhileLevelsStandUnderIt()
        {
            CBaton oBaton;
            // Two roots: 171011 to create under and 171012 to move to.
            CGenealogy oGenealogy = Open(17101, out oBaton);
            AddRoot(171011);
            AddRoot(171012);
            Genealogy oLevel = new Genealogy { PARENT_GENO_KEY = 171011, LEVEL_CODE = "MECH", LEVEL_DESCRIPTION = "Mechanical" };
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oLevel, false));
            // PUMPS is created under MECH, so it is level 3 and keeps MECH from being removed
            // later.
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(new Genealogy { PARENT_GENO_KEY = oLevel.GENO_KEY, LEVEL_CODE = "PUMPS", LEVEL_DESCRIPTION = "Pumps" }, false));

            // One update both moves MECH under the other root and renames it; the lower-case
            // "mech2" is stored as MECH2.
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.UpdateGenealogy(new Genealogy { GENO_KEY = oLevel.GENO_KEY, PARENT_GENO_KEY = 171012, LEVEL_CODE = "mech2", LEVEL_DESCRIPTION = "Mechanical works" }));
            // Both markers are {0}, so the query returns the moved level and its child. Ordering
            // by LEVEL_NUMBER puts MECH2 (level 2) in row 0 and PUMPS in row 1.
            DataTable oRows = TestSession.Query("SELECT GENO_KEY, PARENT_GENO_KEY, LEVEL_CODE, LEVEL_NUMBER FROM GENEALOGY WHERE GENO_KEY = {0} OR PARENT_GENO_KEY = {0} ORDER BY LEVEL_NUMBER", oLevel.GENO_KEY.ToString());
            Assert.Equal("171012", oRows.Rows[0]["PARENT_GENO_KEY"].ToString());
            Assert.Equal("MECH2", oRows.Rows[0]["LEVEL_CODE"].ToString());
            // The child stays level 3, because the moved level is still level 2 under a level-1
            // root.
            Assert.Equal("3", oRows.Rows[1]["LEVEL_NUMBER"].ToString());

            // Removal is refused while PUMPS still stands under the level.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oGenealogy.RemoveGenealogy(new Genealogy { GENO_KEY = oLevel.GENO_KEY }));
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("cannot be removed"));
            // The child's key is taken from the query, since its create call kept no reference to
            // the object.
            Genealogy oChild = new Genealogy { GENO_KEY = System.Convert.ToInt32(oRows.Rows[1]["GENO_KEY"]) };
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.RemoveGenealogy(oChild));
            // With the child gone, the same removal now succeeds.
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.RemoveGenealogy(new Genealogy { GENO_KEY = oLevel.GENO_KEY }));
            Assert.Empty(TestSession.Query("SELECT GENO_KEY FROM GENEALOGY WHERE GENO_KEY = {0}", oLevel.GENO_KEY.ToString()).Rows);
        }
        /// <summary>
        /// A folder's GENEALOGY_STRING is its parent's string followed by its code, from CreateGenealogy and
        /// after a move (the levels under it follow), so a rights refusal names it and a Folder search (a prefix) finds its documents.
        /// </summary>
        [Fact]
        public void FolderCarriesItsGenealogyStringThroughAMove()
        {
            // The CGenealogy is built on the baton of the signed-in CDocument, so messages from
            // both land in one list.
            CDocument oDocument = DocumentTests.SignedIn(77310, out CBaton oBaton);
            CGenealogy oGenealogy = new CGenealogy(ref oBaton);
            // Eight upper-cased hex characters from a new GUID make codes that differ on each run,
            // already in the upper case codes are stored in.
            string sCode = "F" + System.Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            // A documents root of its own (the seeded one takes other tests' documents, so it stays without sub-folders).
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (773100, 0, 1, 'D77310', 'Documents', 'D77310') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            // Folder _A is later moved under its sibling _B.
            Genealogy oFolder = new Genealogy { PARENT_GENO_KEY = 773100, LEVEL_CODE = sCode + "_A", LEVEL_DESCRIPTION = "Folder" };
            Genealogy oOther = new Genealogy { PARENT_GENO_KEY = 773100, LEVEL_CODE = sCode + "_B", LEVEL_DESCRIPTION = "Other folder" };
            Assert.True(oGenealogy.CreateGenealogy(oFolder, false) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oGenealogy.CreateGenealogy(oOther, false) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Genealogy oSub = new Genealogy { PARENT_GENO_KEY = oFolder.GENO_KEY, LEVEL_CODE = "SUB", LEVEL_DESCRIPTION = "Sub-folder" };
            Assert.True(oGenealogy.CreateGenealogy(oSub, false) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Reads a level's GENEALOGY_STRING through GetGenealogyDetails, for checking before
            // and after the move.
            System.Func<Genealogy, string> fnString = oLevel =>
            {
                DataRequest oDetails = new DataRequest();
                oDetails.objectProperties.Add(new ObjectProperty { PROPERTY = "GENO_KEY", PROPERTY_VALUE = oLevel.GENO_KEY.Value });
                DataResponse oRead = new DataResponse();
                Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.GetGenealogyDetails(oDetails, ref oRead));
                return TestSession.Field(oRead.DataList["GENEALOGY_DETAILS"].Single(), "GENEALOGY_STRING").ToString();
            };
            // Traced: root D77310, then the folder code ending in _A, then SUB.
            Assert.Equal("D77310" + sCode + "_ASUB", fnString(oSub));

            // Only the key and the new parent are given, so the update here is just the move of _A
            // under _B.
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.UpdateGenealogy(new Genealogy { GENO_KEY = oFolder.GENO_KEY, PARENT_GENO_KEY = oOther.GENO_KEY }));
            string sMoved = "D77310" + sCode + "_B" + sCode + "_ASUB";
            // Only _A was moved, yet the sub-folder's stored string now includes _B: the strings
            // of levels below a moved level are rewritten too.
            Assert.Equal(sMoved, fnString(oSub));

            // Makes sure revision series 1 with internal revision 0 exists; ON CONFLICT keeps a
            // row from an earlier run.
            TestSession.Query("INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO) VALUES (1, 0, '0') ON CONFLICT DO NOTHING RETURNING REV_SERIES_ID");
            DataSet oAdd = DocumentTests.AddInput(oDocument, sCode);
            // The document is placed in SUB, the deepest level, whose string is now sMoved.
            oAdd.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = oSub.GENO_KEY.Value;
            // Any return code other than Failure is accepted for the add.
            Assert.True(oDocument.AddDocument(ref oAdd) != CEnumerator.ReturnCode.Failure, string.Join(" | ", oBaton.Messages));
            DataSet oDelete = oDocument.GetSchemaDeleteDocument();
            // The delete row carries the added document's IDOC_ID.
            oDelete.Tables["INPUT_MAIN"].Rows.Add(1, oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"], -1);
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oDocument.DeleteDocument(oDelete));
            // The refusal names the level by its string after the move, so the rights check reads
            // the rewritten string.
            Assert.Contains(oBaton.Messages, m => m.ToString() == "You have not been given the right to delete on the genealogy level " + sMoved + ".");

            DataSet oSearch = oDocument.GetSchemaDocumentSearch(), oFound = null;
            oSearch.Tables["INPUT_MAIN"].Rows.Add(1, 100, 1, (int)CEnumerator.Document.SearchType.Project, System.DBNull.Value);
            // The criterion is the string only as far as _B. The document lies in SUB, under _B
            // and then _A, so a prefix match reaches it.
            oSearch.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows.Add(1, "GENEALOGY_STRING", "D77310" + sCode + "_B", System.DBNull.Value, System.DBNull.Value);
            Assert.True(oDocument.SearchDocument(oSearch, ref oFound) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Exactly one item is found, and its ITEM_ID is the added document's IDOC_ID.
            Assert.Equal(new[] { oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString() }, oFound.Tables[0].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
        }

        /// <summary>
        /// A level moved under its own grand-child is not refused (UpdateGenealogy has no check for it); the
        /// recalculation of the strings (MASTERDATA #4) ends when it comes back to the level, and the level is read and moved back.
        /// </summary>
        [Fact]
        public void LevelMovedUnderItsOwnGrandChildIsRecalculatedOnceAndMovedBack()
        {
            CBaton oBaton;
            // Login 68901 with root 689011.
            CGenealogy oGenealogy = Open(68901, out oBaton);
            AddRoot(689011);
            Genealogy oTop = new Genealogy { PARENT_GENO_KEY = 689011, LEVEL_CODE = "TOP", LEVEL_DESCRIPTION = "Top" };
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oTop, false));
            Genealogy oChild = new Genealogy { PARENT_GENO_KEY = oTop.GENO_KEY, LEVEL_CODE = "CHILD", LEVEL_DESCRIPTION = "Child" };
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oChild, false));
            Genealogy oGrandChild = new Genealogy { PARENT_GENO_KEY = oChild.GENO_KEY, LEVEL_CODE = "GRAND", LEVEL_DESCRIPTION = "Grand-child" };
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oGrandChild, false));
            // Reads a level as "string:level number" for the traces below.
            System.Func<Genealogy, string> fnRead = oLevel =>
            {
                DataRequest oDetails = new DataRequest();
                oDetails.objectProperties.Add(new ObjectProperty { PROPERTY = "GENO_KEY", PROPERTY_VALUE = oLevel.GENO_KEY.Value });
                DataResponse oRead = new DataResponse();
                Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.GetGenealogyDetails(oDetails, ref oRead));
                List<BaseDataType> oRow = oRead.DataList["GENEALOGY_DETAILS"].Single();
                return TestSession.Field(oRow, "GENEALOGY_STRING") + ":" + TestSession.Field(oRow, "LEVEL_NUMBER");
            };

            // AddRoot gives the root no GENEALOGY_STRING, so TOP's string is TOP, at level 2, and
            // GRAND's is TOPCHILDGRAND, at level 4. Placing TOP under GRAND makes TOP GRAND's
            // string plus TOP, at level 4 + 1 = 5.
            Assert.True(oGenealogy.UpdateGenealogy(new Genealogy { GENO_KEY = oTop.GENO_KEY, PARENT_GENO_KEY = oGrandChild.GENO_KEY }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("TOPCHILDGRANDTOP:5", fnRead(oTop));
            // The rewrite carries on below TOP: CHILD becomes TOP's string plus CHILD at level 6,
            // and GRAND becomes that plus GRAND at level 7. It stops on reaching TOP again, which
            // stays at 5.
            Assert.Equal("TOPCHILDGRANDTOPCHILDGRAND:7", fnRead(oGrandChild));

            // Moving TOP back under the root brings back TOP at level 2, then TOPCHILD at 3 and
            // TOPCHILDGRAND at 4.
            Assert.True(oGenealogy.UpdateGenealogy(new Genealogy { GENO_KEY = oTop.GENO_KEY, PARENT_GENO_KEY = 689011 }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("TOPCHILDGRAND:4", fnRead(oGrandChild));
        }

        [Fact]
        public void LevelsAreMovedUnderAnotherLevelButNotUnderThemselves()
        {
            CBaton oBaton;
            CGenealogy oGenealogy = Open(17201, out oBaton);
            AddRoot(172011);
            AddRoot(172012);
            // The codes are given in lower case and must not clash under either root.
            Genealogy oFirst = new Genealogy { PARENT_GENO_KEY = 172011, LEVEL_CODE = "m1", LEVEL_DESCRIPTION = "Moved 1" };
            Genealogy oSecond = new Genealogy { PARENT_GENO_KEY = 172011, LEVEL_CODE = "m2", LEVEL_DESCRIPTION = "Moved 2" };
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oFirst, false));
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oSecond, false));

            // DELETE_SOURCE = 1 makes the copy a move: both levels keep their keys and only their
            // parent changes, as the loop below checks.
            GenealogyCopy oMove = new GenealogyCopy { GENO_KEYS = new List<int> { oFirst.GENO_KEY.Value, oSecond.GENO_KEY.Value }, PARENT_GENO_KEY = 172012, DELETE_SOURCE = 1 };
            Assert.True(oGenealogy.CopyGenealogy(oMove) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            foreach (Genealogy oMoved in new[] { oFirst, oSecond })
            {
                DataRequest oDetails = new DataRequest();
                oDetails.objectProperties.Add(new ObjectProperty { PROPERTY = "GENO_KEY", PROPERTY_VALUE = oMoved.GENO_KEY.Value });
                DataResponse oRead = new DataResponse();
                Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.GetGenealogyDetails(oDetails, ref oRead));
                Assert.Equal("172012", oRead.DataList["GENEALOGY_DETAILS"].Single().Single(x => x.FieldName == "PARENT_GENO_KEY").Value.ToString());
            }

            // The target parent is the moved level itself.
            oMove = new GenealogyCopy { GENO_KEYS = new List<int> { oFirst.GENO_KEY.Value }, PARENT_GENO_KEY = oFirst.GENO_KEY.Value, DELETE_SOURCE = 1 };
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oGenealogy.CopyGenealogy(oMove));
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("under itself"));
        }
    

        [Fact]
        public void LevelsAreCopiedAndBulkImportedUnderAParent()
        {
            CBaton oBaton;
            CGenealogy oGenealogy = Open(61001, out oBaton);
            AddRoot(610011);
            AddRoot(610012);
            Genealogy oSource = new Genealogy { PARENT_GENO_KEY = 610011, LEVEL_CODE = "src", LEVEL_DESCRIPTION = "Source" };
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.CreateGenealogy(oSource, false));

            // DELETE_SOURCE = 0 makes a true copy: a new SRC level appears under 610012, while the
            // source keeps its key under 610011.
            GenealogyCopy oCopy = new GenealogyCopy { GENO_KEYS = new List<int> { oSource.GENO_KEY.Value }, PARENT_GENO_KEY = 610012, DELETE_SOURCE = 0 };
            Assert.True(oGenealogy.CopyGenealogy(oCopy) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataRequest oList = new DataRequest();
            oList.objectProperties.Add(new ObjectProperty { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = (int)CEnumerator.Objects.TASK });
            DataResponse oListed = new DataResponse();
            // The list's return code is not checked here; the two Contains checks below do the
            // work.
            oGenealogy.GetGenealogyList(oList, ref oListed);
            List<Dictionary<string, object>> oRows = oListed.DataList["GENEALOGY_LIST"].Select(r => r.ToDictionary(x => x.FieldName, x => (object)x.Value)).ToList();
            Assert.Contains(oRows, r => System.Convert.ToString(r["PARENT_GENO_KEY"]) == "610012" && System.Convert.ToString(r["LEVEL_CODE"]) == "SRC");
            Assert.Contains(oRows, r => r["GENO_KEY"].ToString() == oSource.GENO_KEY.ToString() && System.Convert.ToString(r["PARENT_GENO_KEY"]) == "610011");

            // The first row is placed by PARENT_GENO_KEY. The second has no key parent, and its
            // PARENT_SL_NO of 1 points at the row with SL_NO 1, so its parent is the first
            // imported level's new key.
            GenealogyRequest oImport = new GenealogyRequest { genealogy = new List<Genealogy>
            {
                new Genealogy { PROCESS_ID = 1, OPERATION_ID = 0, SL_NO = 1, PARENT_GENO_KEY = 610012, LEVEL_CODE = "imp1", LEVEL_DESCRIPTION = "Imported 1" },
                new Genealogy { PROCESS_ID = 2, OPERATION_ID = 0, SL_NO = 2, PARENT_SL_NO = 1, LEVEL_CODE = "imp2", LEVEL_DESCRIPTION = "Imported 2" },
            } };
            ProcessResponse oImported = oGenealogy.BulkImportGenealogy(oImport);
            // Both rows are imported and no message is raised.
            Assert.True(oImported.ObjectInfo.Count == 2 && oBaton.Messages.Count == 0, string.Join(" | ", oBaton.Messages));
            DataRequest oDetails = new DataRequest();
            // The test reads ObjectInfo[1] as the second imported row, imp2.
            oDetails.objectProperties.Add(new ObjectProperty { PROPERTY = "GENO_KEY", PROPERTY_VALUE = oImported.ObjectInfo[1].ObjectId });
            DataResponse oRead = new DataResponse();
            Assert.Equal(CEnumerator.ReturnCode.Success, oGenealogy.GetGenealogyDetails(oDetails, ref oRead));
            Dictionary<string, object> oRow = oRead.DataList["GENEALOGY_DETAILS"].Single().ToDictionary(x => x.FieldName, x => (object)x.Value);
            Assert.Equal("IMP2", oRow["LEVEL_CODE"].ToString());
            // imp2's parent is the key given to imp1 in the same import.
            Assert.Equal(oImported.ObjectInfo[0].ObjectId.ToString(), oRow["PARENT_GENO_KEY"].ToString());
        }
            /// <summary>The settings of a project genealogy level, read as the settings read entry gives them.</summary>
        private static string ProjectSetting(CGenealogy oGenealogy, int iGenoKey, string sField)
        {
            DataRequest oRequest = new DataRequest();
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "GENO_KEY", PROPERTY_VALUE = iGenoKey });
            // 13 is the settings group the project fields are read from, as this test uses it.
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "SETTINGS_PROPERTIES", PROPERTY_VALUE = 13 });
            DataResponse oRead = new DataResponse();
            oGenealogy.GetGenealogySettings(oRequest, ref oRead);
            // Picks the single settings row whose column 3 holds the field name and returns its
            // column 6 as a string. Single throws if no row, or more than one row, matches.
            return System.Convert.ToString(oRead.DataList["GENEALOGY_SETTINGS"].Single(r => r[3].Value.ToString() == sField)[6].Value);
        }

        [Fact]
        public void ProjectLevelsInheritAndExtendTheirSettings()
        {
            CBaton oBaton;
            CGenealogy oGenealogy = Open(66450, out oBaton);
            // A project root, object 490, with its own DP_LEVEL_PROJECT row for the new level to
            // inherit from.
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (664501, 490, 1, 'PRJ66450', 'Projects') RETURNING GENO_KEY");
            TestSession.Query("INSERT INTO DP_LEVEL_PROJECT (GENO_KEY) VALUES (664501) RETURNING GENO_KEY");
            Genealogy oParent = new Genealogy { PARENT_GENO_KEY = 664501, LEVEL_CODE = "PRJ", LEVEL_DESCRIPTION = "Project level" };
            Assert.True(oGenealogy.CreateGenealogy(oParent, false) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Inheriting from the root gives the new level the root's settings, where
            // IS_RELEASE_MANDATORY reads 0.
            Assert.True(oGenealogy.InheritOrExtendGenealogySettings(new GenealogyInheritOrExtendSettings { oHeaderInfo = new GenealogyInheritOrExtendSettingsHeader { GENO_KEY = oParent.GENO_KEY.Value, INHERIT_FROM_PARENT = 1 } }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("0", ProjectSetting(oGenealogy, oParent.GENO_KEY.Value, "IS_RELEASE_MANDATORY"));
            // The parent's setting is changed directly in SQL, so the next inherit shows that the
            // value is read from the parent at that moment.
            TestSession.Query("UPDATE DP_LEVEL_PROJECT SET IS_RELEASE_MANDATORY = 1 WHERE GENO_KEY = {0} RETURNING GENO_KEY", oParent.GENO_KEY.ToString());

            Genealogy oFirst = new Genealogy { PARENT_GENO_KEY = oParent.GENO_KEY, LEVEL_CODE = "A", LEVEL_DESCRIPTION = "First" };
            Genealogy oSecond = new Genealogy { PARENT_GENO_KEY = oParent.GENO_KEY, LEVEL_CODE = "B", LEVEL_DESCRIPTION = "Second" };
            Assert.True(oGenealogy.CreateGenealogy(oFirst, false) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.True(oGenealogy.CreateGenealogy(oSecond, false) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // Only First inherits; Second stays without the parent's settings until the extend
            // below.
            Assert.True(oGenealogy.InheritOrExtendGenealogySettings(new GenealogyInheritOrExtendSettings { oHeaderInfo = new GenealogyInheritOrExtendSettingsHeader { GENO_KEY = oFirst.GENO_KEY.Value, INHERIT_FROM_PARENT = 1 } }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("1", ProjectSetting(oGenealogy, oFirst.GENO_KEY.Value, "IS_RELEASE_MANDATORY"));

            TestSession.Query("UPDATE DP_LEVEL_PROJECT SET IS_LINE_ITEM_MANDATORY = 1 WHERE GENO_KEY = {0} RETURNING GENO_KEY", oParent.GENO_KEY.ToString());
            // EXTEND_TO_CHILD pushes the parent's settings down. Both children get
            // IS_LINE_ITEM_MANDATORY 1, and Second, which never inherited, also gets
            // IS_RELEASE_MANDATORY 1.
            Assert.True(oGenealogy.InheritOrExtendGenealogySettings(new GenealogyInheritOrExtendSettings { oHeaderInfo = new GenealogyInheritOrExtendSettingsHeader { GENO_KEY = oParent.GENO_KEY.Value, EXTEND_TO_CHILD = 1 } }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal("1", ProjectSetting(oGenealogy, oFirst.GENO_KEY.Value, "IS_LINE_ITEM_MANDATORY"));
            Assert.Equal("1", ProjectSetting(oGenealogy, oSecond.GENO_KEY.Value, "IS_LINE_ITEM_MANDATORY"));
            Assert.Equal("1", ProjectSetting(oGenealogy, oSecond.GENO_KEY.Value, "IS_RELEASE_MANDATORY"));

            // Asking both to inherit and to extend in one request is refused.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oGenealogy.InheritOrExtendGenealogySettings(new GenealogyInheritOrExtendSettings { oHeaderInfo = new GenealogyInheritOrExtendSettingsHeader { GENO_KEY = oFirst.GENO_KEY.Value, INHERIT_FROM_PARENT = 1, EXTEND_TO_CHILD = 1 } }));
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("one choice only"));
        }

        [Fact]
        public void DocumentLevelResourcePoolAndCopyOutPathsAreSavedReadBackAndChecked()
        {
            CBaton oBaton;
            CGenealogy oGenealogy = Open(67300, out oBaton);
            // A document root, object 0, created here with no DP_LEVEL_DOC row.
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (673001, 0, 1, 'DOC67300', 'Documents') RETURNING GENO_KEY");
            // Two users are created so that the resource pool can hold two members; their ids come
            // back through RETURNING.
            int iFirst = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ('GENO.POOL1', 'Pool one') RETURNING USER_ID"));
            int iSecond = System.Convert.ToInt32(TestSession.Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ('GENO.POOL2', 'Pool two') RETURNING USER_ID"));
            GenealogySettings oSettings = new GenealogySettings
            {
                GENO_KEY = 673001,
                genoDOCResourcePool = new List<GenoDOCResourcePool>
                {
                    new GenoDOCResourcePool { USER_ID = iFirst, USER_TYPE = 1, FLTR_WF_RES = 0 },
                    new GenoDOCResourcePool { USER_ID = iSecond, USER_TYPE = 2, FLTR_WF_RES = 1 }
                },
                genoDOCCopyoutPathConfig = new List<GenoDOCCopyoutPathConfig> { new GenoDOCCopyoutPathConfig { COPYOUT_PATH = "out/all", IS_OVERRIDE_PATH = "1" } }
            };
            // A settings save reports SuccessCompleted, not Success, so the asserts compare
            // against that value.
            Assert.True(oGenealogy.SaveGenealogySettings(oSettings) == CEnumerator.ReturnCode.SuccessCompleted, string.Join(" | ", oBaton.Messages));

            // The second user's type is changed and the copy-out path for all projects (-2) is removed.
            GenealogySettings oChange = new GenealogySettings
            {
                GENO_KEY = 673001,
                genoDOCResourcePool = new List<GenoDOCResourcePool> { new GenoDOCResourcePool { OPERATION_ID = 1, USER_ID = iSecond, USER_TYPE = 0 } },
                genoDOCCopyoutPathConfig = new List<GenoDOCCopyoutPathConfig> { new GenoDOCCopyoutPathConfig { OPERATION_ID = 2, COPYOUT_PATH = "out/all" } }
            };
            Assert.True(oGenealogy.SaveGenealogySettings(oChange) == CEnumerator.ReturnCode.SuccessCompleted, string.Join(" | ", oBaton.Messages));

            DataRequest oRequest = new DataRequest();
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "GENO_KEY", PROPERTY_VALUE = 673001 });
            // Two settings groups, 4 and 8, are asked for at once as a list; the call then returns
            // Processed.
            oRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "SETTINGS_PROPERTIES", PROPERTY_VALUE = new List<int> { 4, 8 } });
            DataResponse oRead = new DataResponse();
            Assert.Equal(CEnumerator.ReturnCode.Processed, oGenealogy.GetGenealogySettings(oRequest, ref oRead));
            List<List<BaseDataType>> oPool = oRead.DataList["DP_LEVEL_DOC_RESOURCE_POOL"];
            // POOL1 keeps type 1, while POOL2 now reads 0 after the OPERATION_ID 1 change.
            Assert.Equal(new[] { "GENO.POOL1:1", "GENO.POOL2:0" }, oPool.Select(r => TestSession.Field(r, "LOGIN_NAME") + ":" + TestSession.Field(r, "USER_TYPE")).ToArray());
            // The only copy-out path was removed, so none is read back.
            Assert.Empty(oRead.DataList["DOC_COPYOUT_PATH_CONFIG"]);

            // A user already in the pool is refused and nothing more is stored.
            GenealogySettings oAgain = new GenealogySettings { GENO_KEY = 673001, genoDOCResourcePool = new List<GenoDOCResourcePool> { new GenoDOCResourcePool { USER_ID = iFirst, USER_TYPE = 1, FLTR_WF_RES = 0 } } };
            Assert.NotEqual(CEnumerator.ReturnCode.SuccessCompleted, oGenealogy.SaveGenealogySettings(oAgain));
            Assert.Contains(oBaton.Messages, m => m.ToString().Contains("already in the resource pool"));
            // The pool still holds its two rows.
            Assert.Equal(2L, System.Convert.ToInt64(TestSession.Scalar("SELECT count(*) FROM DP_LEVEL_DOC_RESOURCE_POOL WHERE GENO_KEY = 673001")));

            // Copy-out paths turned on without a path are refused with their message.
            GenealogySettings oNoPath = new GenealogySettings { GENO_KEY = 673001, basicSettings = new List<Config> { new Config { CONFIG_ID = 228, OPERATION_ID = 2, VALUE = 1 } } };
            Assert.NotEqual(CEnumerator.ReturnCode.SuccessCompleted, oGenealogy.SaveGenealogySettings(oNoPath));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "Copy-out paths are turned on for the genealogy level, but none is given.");
            // Setting 202 is turned on without setting 204, which is refused.
            GenealogySettings oNoNumber = new GenealogySettings { GENO_KEY = 673001, basicSettings = new List<Config> { new Config { CONFIG_ID = 202, OPERATION_ID = 2, VALUE = 1 } } };
            Assert.NotEqual(CEnumerator.ReturnCode.SuccessCompleted, oGenealogy.SaveGenealogySettings(oNoNumber));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "Setting 202 is turned on, but the object number (setting 204) is not given.");
            // Numbering by template (setting 312 option 1) names a template that does not exist (BizLogic 29@CGenealogy.ValidateSaveGenealogySettings, which had no text).
            GenealogySettings oNoTemplate = new GenealogySettings { GENO_KEY = 673001, basicSettings = new List<Config> { new Config { CONFIG_ID = 312, OPERATION_ID = 2, VALUE = 1 }, new Config { CONFIG_ID = 314, OPERATION_ID = 2, VALUE = 673009 } } };
            Assert.NotEqual(CEnumerator.ReturnCode.SuccessCompleted, oGenealogy.SaveGenealogySettings(oNoTemplate));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The document numbering template given for the genealogy level does not exist.");

            // Removing the level clears its notification pool, a settings table of document levels (GENEALOGY_CONFIG_TABLES, object 0).
            Assert.True(oGenealogy.SaveGenealogySettings(new GenealogySettings { GENO_KEY = 673001, genoDOCNotificationPool = new List<GenoDOCNotificationPool> { new GenoDOCNotificationPool { USER_ID = iFirst, NOTIFY_ON_ADD = "1" } } }) == CEnumerator.ReturnCode.SuccessCompleted, string.Join(" | ", oBaton.Messages));
            // The level had a notification pool row just saved; removing the level must leave
            // none.
            Assert.True(oGenealogy.RemoveGenealogy(new Genealogy { GENO_KEY = 673001 }) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT count(*) FROM DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL WHERE GENO_KEY = 673001")));

            // A level made with its parent's settings takes the parent's DP_LEVEL_DOC row, which setting 206's check reads (BizLogic 16@CGenealogy.ValidateSaveGenealogySettings).
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (673002, 0, 1, 'DOC67302', 'Documents') RETURNING GENO_KEY");
            // This parent has a DP_LEVEL_DOC row, so a child created with its parent's settings
            // takes a copy of it.
            TestSession.Query("INSERT INTO DP_LEVEL_DOC (GENO_KEY) VALUES (673002) RETURNING GENO_KEY");
            Genealogy oFolder = new Genealogy { PARENT_GENO_KEY = 673002, LEVEL_CODE = "INHERITED", LEVEL_DESCRIPTION = "Inherited" };
            // true asks for the parent's settings, as described in the comment above.
            Assert.True(oGenealogy.CreateGenealogy(oFolder, true) == CEnumerator.ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            // In the copied row setting 205 is not on, so saving 206 on the child is refused.
            Assert.NotEqual(CEnumerator.ReturnCode.SuccessCompleted, oGenealogy.SaveGenealogySettings(new GenealogySettings { GENO_KEY = oFolder.GENO_KEY.Value, basicSettings = new List<Config> { new Config { CONFIG_ID = 206, OPERATION_ID = 2, VALUE = 1 } } }));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "Setting 206 can be saved only while setting 205 of the genealogy level is on.");
        }

        [Fact]
        public void StageDocumentTypeIsRemovedWhileTheDistributionOptionOfItsTypeStays()
        {
            CBaton oBaton;
            CGenealogy oGenealogy = Open(67310, out oBaton);
            TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (673101, 0, 1, 'DOC67310', 'Documents') RETURNING GENO_KEY");
            // The distribution option and the stage type are both saved for this one document
            // type.
            int iType = (int)CEnumerator.Document.DocumentType.ACD;
            Assert.True(oGenealogy.SaveGenealogySettings(new GenealogySettings
            {
                GENO_KEY = 673101,
                genoDocDistributionOption = new List<GenoDocDistributionOption> { new GenoDocDistributionOption { DOC_TYPE = iType, NEED_REF_DOC = "1" } },
                genoDocStageResDocTypes = new List<GenoDocStageResDocType> { new GenoDocStageResDocType { DOC_TYPE = iType } }
            }) == CEnumerator.ReturnCode.SuccessCompleted, string.Join(" | ", oBaton.Messages));

            // OPERATION_ID 2 removes only the stage document type.
            Assert.True(oGenealogy.SaveGenealogySettings(new GenealogySettings { GENO_KEY = 673101, genoDocStageResDocTypes = new List<GenoDocStageResDocType> { new GenoDocStageResDocType { DOC_TYPE = iType, OPERATION_ID = 2 } } }) == CEnumerator.ReturnCode.SuccessCompleted, string.Join(" | ", oBaton.Messages));
            Assert.Equal(0L, System.Convert.ToInt64(TestSession.Scalar("SELECT count(*) FROM DP_LEVEL_STAGE_RES_DOC_TYPES WHERE GENO_KEY = 673101")));
            // The distribution option of the same type is still stored.
            Assert.Equal(1L, System.Convert.ToInt64(TestSession.Scalar("SELECT count(*) FROM DISTRIBUTION_OPTION_GENEALOGY WHERE GENO_KEY = 673101")));
        }
    }
}
