/*
 * Tests of customised screens and of the views, property sets and publications made through
 * CUtility. Each test signs in with ManageLogin on a fresh CBaton and builds its business objects
 * on that same baton. It seeds rows with Query, drives the create, update and remove calls, and
 * checks both the return codes and the rows read back with Scalar or Query. Messages pile up on
 * the baton across calls, so Assert.Contains can match a message from any earlier call. Each test
 * uses its own range of ids and Unique or GUID-based names so that tests sharing one database do
 * not meet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.UICustomization;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using UICustomization = Wrench_Shared.CEnumerator.UICustomization;

namespace PelvaNix.Tests
{
    /// <summary>Customised screens, made on CUICustomization after ManageLogin as a host does.</summary>
    public class CustomizationTests
    {
        /// <summary>
        /// Signs login iLoginId in and fails the test unless ManageLogin succeeds. The
        /// customisation object is made only after that, on the signed-in baton, the order the
        /// class summary names. The baton is handed out so that callers can read its messages or
        /// build other objects such as CUtility on it.
        /// </summary>
        private static CUICustomization SignedIn(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            // ManageLogin takes this flag by ref; the tests never read it afterwards.
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return new CUICustomization(ref oBaton);
        }


        /// <summary>A system screen (a list screen of object type 5) to customise.</summary>
        private static int SystemScreen(int iUIId)
        {
            // SYSTEM_UI_ID is given the screen's own id ({0} twice), so the row is its own system
            // screen. ON CONFLICT DO NOTHING lets the same id be set up again without error, and
            // in that case the existing row stays as it was.
            Query("INSERT INTO UI_MASTER (UI_ID, UI_DESCRIPTION, UI_TYPE, OBJECT_TYPE, UI_CATEGORY, SYSTEM_UI_ID, UI_ACCESSIBILITY, STATUS) VALUES ({0}, {1}, 2, 5, 1, {0}, 1, 1) ON CONFLICT DO NOTHING RETURNING UI_ID",
                  iUIId.ToString(), "System screen " + iUIId);
            // Returns the id it was given rather than one read back, so the result holds whether
            // the row was inserted now or was already there.
            return iUIId;
        }

        /// <summary>
        /// A Create request under screen iParent with user accessibility and one default link to
        /// object type 5. No type or category is set, so the tests that read those back see what
        /// the create filled in. IS_DEFAULT is a string here, and callers may change it before
        /// sending the request.
        /// </summary>
        private static CustomUI Screen(int iParent, string sDescription)
        {
            return new CustomUI
            {
                uiHeaderInfo = new UiHeaderInfo { OPERATION_ID = (int)UICustomization.Operations.Create, PARENT_UI_ID = iParent, UI_DESCRIPTION = sDescription, UI_ACCESSIBILITY = (int)UICustomization.Accessibility.User },
                uiObjectLinks = new UIObjectLinks { OBJECT_TYPE = 5, IS_DEFAULT = "1" }
            };
        }

        [Fact]
        public void ScreenCustomisedFromASystemScreenIsReadBackWithItsLink()
        {
            // Login 9920 and parent screen 992000 belong to this test alone.
            CUICustomization oCustomization = SignedIn(9920, out CBaton oBaton);
            int iParent = SystemScreen(992000);
            // Eight hex digits of a GUID make the description unique per run, which the lookup by
            // description below depends on.
            string sDescription = "My screen " + Guid.NewGuid().ToString("N").Substring(0, 8);
            ReturnCode eCreated = oCustomization.ManageCustomUI(Screen(iParent, sDescription));
            // Joining the baton's messages into the assertion text shows why the create failed
            // when it does.
            Assert.True(eCreated == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Single fails if the create wrote no screen or more than one screen with this
            // description.
            int iUIId = Convert.ToInt32(Query("SELECT UI_ID FROM UI_MASTER WHERE UI_DESCRIPTION = {0}", sDescription).Rows.Cast<DataRow>().Single()[0]);

            DataResponse oDetails = new DataResponse();
            // UI_PROPERTIES lists the data options that GetUIDetails should fill. Asking for the
            // header and the object links is why DataList is expected to hold exactly the keys
            // UI_HEADER and UI_OBJECT_LINKS.
            DataRequest oRequest = new DataRequest { objectProperties = new List<ObjectProperty>
            {
                new ObjectProperty { PROPERTY = "UI_ID", PROPERTY_VALUE = iUIId },
                new ObjectProperty { PROPERTY = "UI_PROPERTIES", PROPERTY_VALUE = new List<int> { (int)UICustomization.UIDataOptions.UI_HEADER_DETAILS, (int)UICustomization.UIDataOptions.UI_OBJECT_LINKS } }
            } };
            Assert.True(oCustomization.GetUIDetails(oRequest, ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            List<BaseDataType> oHeader = oDetails.DataList["UI_HEADER"].Single();
            // Finds a field by name, ignoring case; First throws, failing the test, when the field
            // is absent.
            Func<List<BaseDataType>, string, object> fnField = (r, s) => r.First(f => string.Equals(f.FieldName, s, StringComparison.OrdinalIgnoreCase)).Value;
            Assert.Equal(sDescription, fnField(oHeader, "UI_DESCRIPTION"));
            Assert.Equal(iParent, Convert.ToInt32(fnField(oHeader, "PARENT_UI_ID")));
            Assert.Equal(2, Convert.ToInt32(fnField(oHeader, "UI_TYPE")));   // copied from the parent
            // The request set no category, so the expected DetailsUI value comes from the create
            // itself and not from the parent row.
            Assert.Equal((int)UICustomization.Category.DetailsUI, Convert.ToInt32(fnField(oHeader, "UI_CATEGORY")));
            List<BaseDataType> oLink = oDetails.DataList["UI_OBJECT_LINKS"].Single();
            // The string "1" sent as IS_DEFAULT is read back as the number 1.
            Assert.Equal(1, Convert.ToInt32(fnField(oLink, "IS_DEFAULT")));
            // The request gave no priority; the create is expected to set the UI priority on the
            // link.
            Assert.Equal((int)UICustomization.Priority.UI, Convert.ToInt32(fnField(oLink, "PRIORITY")));
        }

        [Fact]
        public void ScreenWithADescriptionTakenForTheSameParentOrAnUnknownParentIsRefused()
        {
            CUICustomization oCustomization = SignedIn(9921, out CBaton oBaton);
            int iParent = SystemScreen(992100);
            string sDescription = "Shared name " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The first screen with this description under this parent is accepted, so the refusal
            // that follows is caused by the repeat alone.
            Assert.Equal(ReturnCode.Success, oCustomization.ManageCustomUI(Screen(iParent, sDescription)));

            // The same description under the same parent is refused.
            Assert.NotEqual(ReturnCode.Success, oCustomization.ManageCustomUI(Screen(iParent, sDescription)));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("description already exists"));
            // Parent 992199 is never inserted, so this screen names an unknown parent.
            Assert.NotEqual(ReturnCode.Success, oCustomization.ManageCustomUI(Screen(992199, "Orphan " + sDescription)));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not exist"));
            // LIKE '%' plus the description matches both the accepted screen and the "Orphan" one.
            // A count of 1 therefore shows that neither refused screen left a row behind.
            Assert.Equal(1, Query("SELECT UI_ID FROM UI_MASTER WHERE UI_DESCRIPTION LIKE {0}", "%" + sDescription).Rows.Count);
        }

        [Fact]
        public void ScreenIsChangedLinkedListedForItsGroupAndRemoved()
        {
            // A user K.SCREENS is seeded and placed below as the primary member of group 15600.
            TestSession.Query("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ('K.SCREENS', 'Screens user') RETURNING USER_ID");
            TestSession.Query("INSERT INTO USERS_IN_GROUP (GROUP_CODE, USER_ID, LOGIN_NAME, IS_PRIMARY) SELECT 15600, USER_ID, LOGIN_NAME, 1 FROM USER_MSTR WHERE LOGIN_NAME = 'K.SCREENS' RETURNING USER_ID");
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // Signs in through UserTests.OpenAs for group 15600 and that login, instead of
            // TestSession.Open, so the screen is made under that user's session.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(UserTests.OpenAs(15600, "K.SCREENS"), ref bIdle));
            CUICustomization oCustomization = new CUICustomization(ref oBaton);
            int iParent = SystemScreen(1560000);
            string sDescription = Unique("Mine");
            CustomUI oScreen = Screen(iParent, sDescription);
            // The link is made non-default for this screen.
            oScreen.uiObjectLinks.IS_DEFAULT = "0";
            Assert.Equal(ReturnCode.Success, oCustomization.ManageCustomUI(oScreen));
            int iUIId = Convert.ToInt32(Scalar("SELECT UI_ID FROM UI_MASTER WHERE UI_DESCRIPTION = {0}", sDescription));
            // Object type 5 is the one the Screen helper put on the link.
            Assert.Equal(5, Convert.ToInt32(Scalar("SELECT OBJECT_TYPE FROM UI_OBJECT_LINKS WHERE UI_ID = {0}", iUIId.ToString())));

            // The update carries only the id and STATUS. STATUS is a string, and the database
            // value is read back as the number 0.
            CustomUI oChange = new CustomUI { uiHeaderInfo = new UiHeaderInfo { OPERATION_ID = (int)UICustomization.Operations.Update, UI_ID = iUIId, STATUS = "0" } };
            Assert.Equal(ReturnCode.Success, oCustomization.ManageCustomUI(oChange));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT STATUS FROM UI_MASTER WHERE UI_ID = {0}", iUIId.ToString())));
            // The same request object is sent again with STATUS 1, so the screen is active again
            // before it is linked and listed.
            oChange.uiHeaderInfo.STATUS = "1";
            Assert.Equal(ReturnCode.Success, oCustomization.ManageCustomUI(oChange));
            // Object id 15600 matches the group code seeded above; type 52 is used as given.
            UIs oLinks = new UIs { UI_ID = iUIId, uiObjectLinks = new List<UIObjectLinks> { new UIObjectLinks { OPERATION_ID = (int)UICustomization.Operations.Create, OBJECT_TYPE = 52, OBJECT_ID = 15600, IS_DEFAULT = "0", STATUS = 1 } } };
            Assert.Equal(ReturnCode.Success, oCustomization.ManageUIObjectLInks(oLinks));
            // A link made under another names that link as its parent
            oLinks.uiObjectLinks = new List<UIObjectLinks> { new UIObjectLinks { OPERATION_ID = (int)UICustomization.Operations.Create, OBJECT_TYPE = 52, OBJECT_ID = 15601, PARENT_OBJECT_TYPE = 52, PARENT_OBJECT_ID = 15600, IS_DEFAULT = "0", STATUS = 1 } };
            Assert.Equal(ReturnCode.Success, oCustomization.ManageUIObjectLInks(oLinks));
            // The second link names its parent by object type and id. The create stores that
            // parent as the first link's UI_OBJECT_LINK_ID, which is what this comparison proves.
            Assert.Equal(Scalar("SELECT UI_OBJECT_LINK_ID FROM UI_OBJECT_LINKS WHERE UI_ID = {0} AND OBJECT_ID = 15600", iUIId.ToString()), Scalar("SELECT PARENT_UI_OBJECT_LINK_ID FROM UI_OBJECT_LINKS WHERE UI_ID = {0} AND OBJECT_ID = 15601", iUIId.ToString()));

            DataResponse oList = new DataResponse();
            // Request and Field come from TestSession through the static using; the list is asked
            // for object type 5.
            Assert.Equal(ReturnCode.Success, oCustomization.GetUIList(Request(null, ("OBJECT_TYPE", 5)), ref oList));
            Assert.Contains(oList.DataList["UI_LIST"], r => Convert.ToInt32(Field(r, "UI_ID")) == iUIId);

            Assert.Equal(ReturnCode.Success, oCustomization.ManageCustomUI(new CustomUI { uiHeaderInfo = new UiHeaderInfo { OPERATION_ID = (int)UICustomization.Operations.Remove, UI_ID = iUIId } }));
            // The row is gone. The test expects Scalar to yield null when no row matches.
            Assert.Null(Scalar("SELECT UI_ID FROM UI_MASTER WHERE UI_ID = {0}", iUIId.ToString()));
            // Removing the same screen a second time is refused.
            Assert.NotEqual(ReturnCode.Success, oCustomization.ManageCustomUI(new CustomUI { uiHeaderInfo = new UiHeaderInfo { OPERATION_ID = (int)UICustomization.Operations.Remove, UI_ID = iUIId } }));
            // Compares the whole message text, not a part of it as Contains on Message does
            // elsewhere.
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The screen does not exist.");
        }

        [Fact]
        public void CustomViewIsLinkedToANodeGivenAPropertySetAndMadeItsDefault()
        {
            // Only the baton is kept; the views are driven through CUtility on it.
            SignedIn(15603, out CBaton oBaton);
            CUtility oUtility = new CUtility(ref oBaton);
            string sName = Unique("Custom view");
            // Screen 6 is seeded with ON CONFLICT so that an existing row is kept; the views below
            // name it as their screen.
            Query("INSERT INTO UI_MASTER (UI_ID, UI_DESCRIPTION, UI_TYPE, OBJECT_TYPE, UI_CATEGORY, SYSTEM_UI_ID, UI_ACCESSIBILITY, STATUS) VALUES (6, 'Master data', 2, 490, 1, 6, 1, 1) ON CONFLICT DO NOTHING RETURNING UI_ID");
            // Node 1560300 of object 490 is the level the views are linked to.
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (1560300, 490, 1, 'VIEWS', 'Views', 'Views') RETURNING GENO_KEY");
            Query("INSERT INTO PROPERTY_MASTER (PROPERTY_ID, OBJECT_TYPE_ID, FIELD_NAME, DISPLAY_FIELD_NAME, MANDATORY) VALUES (1560301, 490, 'TITLE', 'Title', 0) RETURNING PROPERTY_ID");
            DataSet oGroup = oUtility.GetSchemaCreatePropertyGroup();
            // The row holds process 1, the group name and object type 490.
            oGroup.Tables["INPUT_MAIN"].Rows.Add(1, sName, 490);
            Assert.Equal(ReturnCode.Success, oUtility.CreatePropertyGroup(oGroup));
            int iGroup = Convert.ToInt32(Scalar("SELECT PROPERTY_GROUP_ID FROM PROPERTY_GROUP_MASTER WHERE PROPERTY_GROUP_NAME = {0}", sName));
            // Fetches the input schema for one view operation and fails the test unless it
            // succeeds. The DataSet starts as null and is filled through the ref argument.
            Func<CEnumerator.Utilities.CustomUIViewOperation, DataSet> fnInput = e =>
            {
                DataSet oInput = null;
                Assert.Equal(ReturnCode.Success, oUtility.GetInputSchemaManageCustomUIView(e, ref oInput));
                return oInput;
            };

            DataSet oView = fnInput(CEnumerator.Utilities.CustomUIViewOperation.ADD_CUST_VIEW);
            // Process 1, the view name, screen 6 and node 1560300.
            oView.Tables["INPUT_MAIN"].Rows.Add(1, sName, 6, 1560300);
            // Shows property 1560301 under the property group just made, with the display name
            // Title.
            oView.Tables["INPUT_PROPERTY_DTL"].Rows.Add(1, 1560301, "Title", 0, 0, iGroup, 1);
            Assert.True(oUtility.ManageCustomUIView(CEnumerator.Utilities.CustomUIViewOperation.ADD_CUST_VIEW, ref oView) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            int iView = Convert.ToInt32(Scalar("SELECT CUST_UI_VIEW_ID FROM CUSTOM_UI_VIEW_HEADER WHERE CUST_UI_VIEW_NAME = {0}", sName));
            DataSet oTwice = fnInput(CEnumerator.Utilities.CustomUIViewOperation.UPD_CUST_VIEW);
            // The view id with a null third column; the row serves only to add the property again.
            oTwice.Tables["INPUT_MAIN"].Rows.Add(1, iView, null);
            oTwice.Tables["INPUT_ADD_PROPERTY_DTL"].Rows.Add(1, 1560301, "Title", 0, 0, iGroup, 2);
            // Adding a property the view already shows is refused.
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageCustomUIView(CEnumerator.Utilities.CustomUIViewOperation.UPD_CUST_VIEW, ref oTwice));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The view already shows the property Title.");

            DataSet oSet = fnInput(CEnumerator.Utilities.CustomUIViewOperation.ADD_PROPERTY_SET);
            oSet.Tables["INPUT_MAIN"].Rows.Add(1, sName, iView, 1560300, 1);
            // The property set holds the value Hello for property 1560301.
            oSet.Tables["ADD_PROPERTY_DTL"].Rows.Add(1, 1560301, "Hello", 0, null);
            Assert.True(oUtility.ManageCustomUIView(CEnumerator.Utilities.CustomUIViewOperation.ADD_PROPERTY_SET, ref oSet) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // The set is found by name because ADD_PROPERTY_SET was given the view's name as its
            // set name.
            Assert.Equal("Hello", Scalar("SELECT D.PROPERTY_VALUE FROM CUSTOM_UI_VIEW_PROPERTY_SET S JOIN CUSTOM_UI_VIEW_PROPERTY_SET_DTL D ON D.PROPERTY_SET_ID = S.PROPERTY_SET_ID WHERE S.PROPERTY_SET_NAME = {0}", sName));
            DataSet oDefault = fnInput(CEnumerator.Utilities.CustomUIViewOperation.DEFAULT_CUST_VIEW);
            oDefault.Tables["INPUT_MAIN"].Rows.Add(1, 1560300, iView);
            // Makes the view the default for node 1560300.
            Assert.Equal(ReturnCode.Success, oUtility.ManageCustomUIView(CEnumerator.Utilities.CustomUIViewOperation.DEFAULT_CUST_VIEW, ref oDefault));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT IS_DEFAULT FROM CUSTOM_UI_VIEW_LINK WHERE GENO_KEY = 1560300 AND CUST_UI_VIEW_ID = {0}", iView.ToString())));
            // The view read by id, and by level with its property set (GetUICustomizationView); the level's default view (none without a level); a level it is not linked to refused
            DataSet oRead = null;
            Assert.Equal(ReturnCode.Success, oUtility.GetUICustomizationView(iView, ref oRead));
            // A single Title row also shows that the refused second add left no row.
            Assert.Equal("Title", oRead.Tables[0].Rows.Cast<DataRow>().Single()["PROPERTY_DISPLAY_NAME"]);
            Assert.True(oUtility.GetUICustomizationView(1560300, iView, ref oRead) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal(sName, oRead.Tables["PROPERTY_SET_HEADER"].Rows.Cast<DataRow>().Single()["PROPERTY_SET_NAME"]);
            Assert.Equal("Hello", oRead.Tables["PROPERTY_SET_DTL"].Rows.Cast<DataRow>().Single()["PROPERTY_VALUE"]);
            // -1 and the enum's default value are passed for the other arguments; with node
            // 1560300 the result is expected to be exactly the default view.
            Assert.Equal(ReturnCode.Success, oUtility.GetDefaultUICustomizationView(1560300, -1, default(CEnumerator.Utilities.UserInterface), ref oRead));
            Assert.Equal(new[] { iView }, oRead.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["CUST_UI_VIEW_ID"])));
            // A node of 0 is refused as input that is missing or not valid.
            Assert.NotEqual(ReturnCode.Success, oUtility.GetDefaultUICustomizationView(0, 1, default(CEnumerator.Utilities.UserInterface), ref oRead));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The input is missing or not valid.");
            // Node 1560399 was never created, so the view is not linked to it.
            Assert.NotEqual(ReturnCode.Success, oUtility.GetUICustomizationView(1560399, iView, ref oRead));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The view is not linked to this genealogy node.");

            // A second view linked to the level (CustomUIViewLink) and de-linked (CustomUIViewDeLink): the level lists the first only
            DataSet oOther = fnInput(CEnumerator.Utilities.CustomUIViewOperation.ADD_CUST_VIEW);
            // A second view on the same node and screen, given a different name so that it can be
            // looked up by name.
            oOther.Tables["INPUT_MAIN"].Rows.Add(1, sName + " 2", 6, 1560300);
            Assert.True(oUtility.ManageCustomUIView(CEnumerator.Utilities.CustomUIViewOperation.ADD_CUST_VIEW, ref oOther) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            int iOther = Convert.ToInt32(Scalar("SELECT CUST_UI_VIEW_ID FROM CUSTOM_UI_VIEW_HEADER WHERE CUST_UI_VIEW_NAME = {0}", sName + " 2"));
            // Builds a de-link request for node 1560300 and one view id.
            Func<int, DataSet> fnDeLink = i =>
            {
                DataSet oDeLink = oUtility.GetSchemaCustomUIViewDeLink();
                oDeLink.Tables["INPUT_MAIN"].Rows.Add(1, 1560300);
                oDeLink.Tables["INPUT_VIEW_DTL"].Rows.Add(1, i);
                return oDeLink;
            };
            Assert.True(oUtility.CustomUIViewDeLink(fnDeLink(iOther)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            DataSet oLinked = null;
            // After the de-link, the level lists only the first view.
            Assert.Equal(ReturnCode.Success, oUtility.GetUICustomizationViewList(1560300, -1, default(CEnumerator.Utilities.UserInterface), -1, ref oLinked));
            Assert.Equal(new[] { iView }, oLinked.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["CUST_UI_VIEW_ID"])));
            // 1560399 is no view linked to the node, so the de-link refuses it.
            Assert.NotEqual(ReturnCode.Success, oUtility.CustomUIViewDeLink(fnDeLink(1560399)));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "One of the views is not linked to this genealogy node.");
            DataSet oRemove = fnInput(CEnumerator.Utilities.CustomUIViewOperation.DEL_CUST_VIEW);
            oRemove.Tables["INPUT_MAIN"].Rows.Add(1, iView);
            Assert.True(oUtility.ManageCustomUIView(CEnumerator.Utilities.CustomUIViewOperation.DEL_CUST_VIEW, ref oRemove) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // COUNT(*) gives bigint, so the expected values are longs. Assert.Equal compares the
            // arrays item by item, and boxed Int64 zeros are equal. The fourth count shows that
            // deleting the view also took away the property set made under the view's name.
            Assert.Equal(new object[] { 0L, 0L, 0L, 0L }, Query("SELECT (SELECT COUNT(*) FROM CUSTOM_UI_VIEW_HEADER WHERE CUST_UI_VIEW_ID = {0}), (SELECT COUNT(*) FROM CUSTOM_UI_VIEW_DTL WHERE CUST_UI_VIEW_ID = {0}), (SELECT COUNT(*) FROM CUSTOM_UI_VIEW_LINK WHERE CUST_UI_VIEW_ID = {0}), (SELECT COUNT(*) FROM CUSTOM_UI_VIEW_PROPERTY_SET WHERE PROPERTY_SET_NAME = {1})", iView.ToString(), sName).Rows[0].ItemArray);
        }

        [Fact]
        public void SavedViewsAreMadeRenamedAndDeleted()
        {
            CUICustomization oSession = SignedIn(15601, out CBaton oBaton);
            CUtility oUtility = new CUtility(ref oBaton);
            string sName = Unique("View");
            // Builds a create-view input of module Document and object DOCUMENT with the view type
            // iType. The other columns are passed as the tests pass them everywhere.
            Func<string, int, DataSet> fnView = (s, iType) =>
            {
                DataSet oView = oUtility.GetSchemaCreateView();
                oView.Tables["INPUT_MAIN"].Rows.Add(1, s, null, 1, (int)CEnumerator.Modules.Document, (int)CEnumerator.Objects.DOCUMENT, iType, 0, 1, null);
                return oView;
            };
            // View types 1 and 2 are both accepted.
            Assert.Equal(ReturnCode.Success, oUtility.CreateView(fnView(sName, 1)));
            Assert.Equal(ReturnCode.Success, oUtility.CreateView(fnView(sName + " 2", 2)));
            int iView = Convert.ToInt32(Scalar("SELECT VIEW_ID FROM VIEW_HEADER WHERE VIEW_NAME = {0}", sName));
            // Type 99 is refused as not valid.
            Assert.NotEqual(ReturnCode.Success, oUtility.CreateView(fnView(sName + " 3", 99)));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The type of the view is not valid.");

            DataSet oRename = oUtility.GetSchemaUpdateView();
            // A new row gets the table's column defaults, so only the three columns set here carry
            // values into UpdateView.
            DataRow oRow = oRename.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1; oRow["VIEW_ID"] = iView; oRow["VIEW_NAME"] = sName + " renamed";
            oRename.Tables["INPUT_MAIN"].Rows.Add(oRow);
            Assert.Equal(ReturnCode.Success, oUtility.UpdateView(oRename));
            Assert.Equal(sName + " renamed", Scalar("SELECT VIEW_NAME FROM VIEW_HEADER WHERE VIEW_ID = {0}", iView.ToString()));

            // Group 15601 is seeded for the publications below, with ON CONFLICT so that an
            // existing row is kept.
            Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_DESC) VALUES (15601, {0}) ON CONFLICT DO NOTHING RETURNING GROUP_CODE", sName);
            // Publishes the view with no folder and extend 0 to group iGroup, marked default (1).
            Func<int, DataSet> fnPublish = iGroup =>
            {
                DataSet oPublish = oUtility.GetSchemaPublishView();
                oPublish.Tables["INPUT_MAIN"].Rows.Add(1, iView, null, 0);
                oPublish.Tables["INPUT_PUBLISH_USER_GROUP"].Rows.Add(1, iGroup, 1);
                return oPublish;
            };
            Assert.True(oUtility.ManagePublishView(fnPublish(15601)) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // With no folder given, the publication row is expected with a null OBJECT_ID.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT IS_DEFAULT FROM VIEW_PUBLISH WHERE VIEW_ID = {0} AND GROUP_CODE = 15601 AND OBJECT_ID IS NULL", iView.ToString())));
            // Group 15699 is never seeded.
            Assert.NotEqual(ReturnCode.Success, oUtility.ManagePublishView(fnPublish(15699)));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "One of the user groups does not exist.");
            DataSet oUnpublish = oUtility.GetSchemaUnPublishView();
            oUnpublish.Tables["INPUT_MAIN"].Rows.Add(1, iView, null, 0);
            // The group code is passed as a string in the unpublish table.
            oUnpublish.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows.Add(1, "15601");
            Assert.Equal(ReturnCode.Success, oUtility.UnPublishView(oUnpublish));
            Assert.Null(Scalar("SELECT VIEW_ID FROM VIEW_PUBLISH WHERE VIEW_ID = {0}", iView.ToString()));

            DataSet oVisible = oUtility.GetSchemaManageViewVisibility();
            // No login and no object are given; the check below expects the signed-in ADMIN and
            // object id -1 in their place.
            oVisible.Tables["INPUT_MAIN"].Rows.Add(1, null, null);
            oVisible.Tables["INPUT_VIEW_USER_VISIBILITY"].Rows.Add(1, iView);
            Assert.True(oUtility.ManageViewVisibility(oVisible) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal(1, Query("SELECT VIEW_ID FROM VIEW_USER_VISIBILITY WHERE VIEW_ID = {0} AND LOGIN_NAME = 'ADMIN' AND OBJECT_ID = -1", iView.ToString()).Rows.Count);

            // A folder's view extended to its child folders, and taken back from them
            Query("INSERT INTO PERSONAL_FOLDER (FOLDER_ID, PARENT_FOLDER_ID, FOLDER_NAME) VALUES (1560100, NULL, {0}), (1560101, 1560100, {0}) RETURNING FOLDER_ID", sName);
            DataSet oFolderView = oUtility.GetSchemaCreateView();
            // A view of the personal area module, so that it can be published to folders.
            oFolderView.Tables["INPUT_MAIN"].Rows.Add(1, sName + " folders", null, 1, (int)CEnumerator.Modules.PERSONAL_AREA, (int)CEnumerator.iObjectType.Document, 1, 0, 1, null);
            Assert.True(oUtility.CreateView(oFolderView) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            string sFolderView = Scalar("SELECT VIEW_ID FROM VIEW_HEADER WHERE VIEW_NAME = {0}", sName + " folders").ToString();
            DataSet oExtend = oUtility.GetSchemaPublishView();
            // Published on folder 1560100 with extend 1, the last column of the row.
            oExtend.Tables["INPUT_MAIN"].Rows.Add(1, sFolderView, 1560100, 1);
            oExtend.Tables["INPUT_PUBLISH_USER_GROUP"].Rows.Add(1, 15601, 1);
            Assert.True(oUtility.ManagePublishView(oExtend) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Extending to the children sets the child folder's FIRST_VIEW_ID to this view.
            Assert.Equal(sFolderView, Scalar("SELECT FIRST_VIEW_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = 1560101").ToString());
            // A default publication is also written for the child folder.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT IS_DEFAULT FROM VIEW_PUBLISH WHERE VIEW_ID = {0} AND GROUP_CODE = 15601 AND OBJECT_ID = 1560101", sFolderView)));
            // The folder view made two users' default for the folder (UpdateView's user defaults), read back by GetViewUsageInfo; a login named twice, or one that is no user, refused
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (15602, 'VIEW.USER', 'View user') ON CONFLICT DO NOTHING RETURNING USER_ID");
            // Builds an UpdateView input that adds each login as a default user of the folder view
            // on folder 1560100.
            Func<string[], DataSet> fnDefaults = asLogins =>
            {
                DataSet oDefaults = oUtility.GetSchemaUpdateView();
                oDefaults.Tables["INPUT_MAIN"].Rows.Add(1, sFolderView);
                Array.ForEach(asLogins, s => oDefaults.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].Rows.Add(1, s, "1560100", "1"));
                return oDefaults;
            };
            Assert.True(oUtility.UpdateView(fnDefaults(new[] { "ADMIN", "VIEW.USER" })) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            DataSet oUsage = null;
            Assert.Equal(ReturnCode.Success, oUtility.GetViewUsageInfo(int.Parse(sFolderView), ref oUsage));
            // Both logins come back in the order given, in both tables.
            Assert.Equal(new[] { "ADMIN", "VIEW.USER" }, oUsage.Tables["DEFAULT_USER_VIEW_INFO"].Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"].ToString()));
            Assert.Equal(new[] { "ADMIN", "VIEW.USER" }, oUsage.Tables["DEFAULT_PERSONAL_PREFERENCE_VIEW_INFO"].Rows.Cast<DataRow>().Select(r => r["LOGIN_NAME"].ToString()));
            Assert.Contains(oUsage.Tables["DEFAULT_USER_GROUP_VIEW_INFO"].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["GROUP_CODE"]) == 15601);
            // ADMIN named twice is refused before anything is written.
            Assert.NotEqual(ReturnCode.Success, oUtility.UpdateView(fnDefaults(new[] { "ADMIN", "ADMIN" })));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "A login name is given more than once for the view's defaults.");
            Assert.NotEqual(ReturnCode.Success, oUtility.UpdateView(fnDefaults(new[] { "ADMIN", "NO.SUCH.USER" })));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "One of the login names is not a user, or the users could not be read.");
            // The child folder's publications copied onto its parent (ManagePublishView(folder, new folder)); a folder id 0 refused
            int iParentRows = Query("SELECT VIEW_ID FROM VIEW_PUBLISH WHERE OBJECT_ID = 1560100").Rows.Count;
            Assert.Equal(ReturnCode.Success, oUtility.ManagePublishView(1560101, 1560100));
            // Exactly one publication is copied from the child folder onto the parent.
            Assert.Equal(iParentRows + 1, Query("SELECT VIEW_ID FROM VIEW_PUBLISH WHERE OBJECT_ID = 1560100").Rows.Count);
            // Folder id 0 is refused; ids of 1 or more are needed.
            Assert.NotEqual(ReturnCode.Success, oUtility.ManagePublishView(0, 1560100));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "Give a folder and a new folder id of 1 or more.");
            oUnpublish = oUtility.GetSchemaUnPublishView();
            // Unpublished from the parent folder with extend 1.
            oUnpublish.Tables["INPUT_MAIN"].Rows.Add(1, sFolderView, 1560100, 1);
            oUnpublish.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows.Add(1, "15601");
            Assert.Equal(ReturnCode.Success, oUtility.UnPublishView(oUnpublish));
            // No publication of the view is left, the child folder's included.
            Assert.Null(Scalar("SELECT VIEW_ID FROM VIEW_PUBLISH WHERE VIEW_ID = {0}", sFolderView));
            // The child folder's FIRST_VIEW_ID is cleared as well.
            Assert.Null(Scalar("SELECT FIRST_VIEW_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = 1560101 AND FIRST_VIEW_ID IS NOT NULL"));

            DataSet oDelete = oUtility.GetSchemaDeleteView();
            oDelete.Tables["INPUT_MAIN"].Rows.Add(1, iView);
            Assert.Equal(ReturnCode.Success, oUtility.DeleteView(oDelete));
            Assert.Null(Scalar("SELECT VIEW_ID FROM VIEW_HEADER WHERE VIEW_ID = {0}", iView.ToString()));
            // The same delete input sent again finds no view.
            Assert.NotEqual(ReturnCode.Success, oUtility.DeleteView(oDelete));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The view does not exist.");
            // A delete naming no view is refused with its message (DS_CA_DOCRECORD 2@CUtility_Module, which had no text).
            Assert.NotEqual(ReturnCode.Success, oUtility.DeleteView(oUtility.GetSchemaDeleteView()));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The view to delete is missing.");
        }

        /// <summary>A view published to a group with no folder is unpublished with extend to child folders set, as without it.</summary>
        [Fact]
        public void ViewPublishedWithoutAFolderIsUnpublishedWithExtendToChild()
        {
            // As in the test above, only the baton is used, through CUtility.
            SignedIn(15604, out CBaton oBaton);
            CUtility oUtility = new CUtility(ref oBaton);
            string sName = Unique("View");
            DataSet oView = oUtility.GetSchemaCreateView();
            oView.Tables["INPUT_MAIN"].Rows.Add(1, sName, null, 1, (int)CEnumerator.Modules.Document, (int)CEnumerator.Objects.DOCUMENT, 1, 0, 1, null);
            Assert.Equal(ReturnCode.Success, oUtility.CreateView(oView));
            string sView = Scalar("SELECT VIEW_ID FROM VIEW_HEADER WHERE VIEW_NAME = {0}", sName).ToString();
            Query("INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_DESC) VALUES (15604, {0}) ON CONFLICT DO NOTHING RETURNING GROUP_CODE", sName);
            DataSet oPublish = oUtility.GetSchemaPublishView();
            // Published to the group with no folder and extend 0.
            oPublish.Tables["INPUT_MAIN"].Rows.Add(1, sView, null, 0);
            oPublish.Tables["INPUT_PUBLISH_USER_GROUP"].Rows.Add(1, 15604, 1);
            Assert.Equal(ReturnCode.Success, oUtility.ManagePublishView(oPublish));

            DataSet oUnpublish = oUtility.GetSchemaUnPublishView();
            // Unpublished with no folder but extend set to 1, unlike the publish.
            oUnpublish.Tables["INPUT_MAIN"].Rows.Add(1, sView, null, 1);
            oUnpublish.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows.Add(1, "15604");
            Assert.Equal(ReturnCode.Success, oUtility.UnPublishView(oUnpublish));
            // The extend flag makes no difference here: the group publication is gone all the
            // same.
            Assert.Null(Scalar("SELECT VIEW_ID FROM VIEW_PUBLISH WHERE VIEW_ID = {0}", sView));
        }

        /// <summary>A screen linked to a node and applied to the same code is linked to the other node of that level code, under the node's link.</summary>
        [Fact]
        public void ScreenAppliedToTheSameCodeIsLinkedToTheOtherNodesOfThatCode()
        {
            CUICustomization oCustomization = SignedIn(15605, out CBaton oBaton);
            string sDescription = Unique("Same code");
            // The system screen and the customised screen are made in one step.
            Assert.Equal(ReturnCode.Success, oCustomization.ManageCustomUI(Screen(SystemScreen(1560500), sDescription)));
            string sUIId = Scalar("SELECT UI_ID FROM UI_MASTER WHERE UI_DESCRIPTION = {0}", sDescription).ToString();
            // Two nodes share the level code SAME15605 and a third has another code, so the third
            // shows that only the same code is followed.
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (1560501, 0, 1, 'SAME15605', 'A'), (1560502, 0, 1, 'SAME15605', 'B'), (1560503, 0, 1, 'OTHER15605', 'C') RETURNING GENO_KEY");
            // Builds a link request for node 1560501 with the operation given.
            Func<int, UIs> fnLink = iOperation => new UIs { UI_ID = int.Parse(sUIId), uiObjectLinks = new List<UIObjectLinks> { new UIObjectLinks { OPERATION_ID = iOperation, OBJECT_TYPE = 1, OBJECT_ID = 1560501, IS_DEFAULT = "0", STATUS = 1 } } };
            Assert.Equal(ReturnCode.Success, oCustomization.ManageUIObjectLInks(fnLink((int)UICustomization.ActionTypes.CREATE)));

            // The second request names the same node with APPLY_TO_SAME_CODE set.
            UIs oSameCode = fnLink((int)UICustomization.ActionTypes.INSERT);
            oSameCode.APPLY_TO_SAME_CODE = 1;
            Assert.True(oCustomization.ManageUIObjectLInks(oSameCode) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Exactly 1560501 and 1560502 are linked. The existing link is not doubled, and
            // 1560503 is left out.
            Assert.Equal(new object[] { 1560501, 1560502 }, Query("SELECT OBJECT_ID FROM UI_OBJECT_LINKS WHERE UI_ID = {0}::int AND OBJECT_TYPE = 1 ORDER BY OBJECT_ID", sUIId).Rows.Cast<DataRow>().Select(r => r[0]));
            // The link made for the other node points to the existing link of 1560501 as its
            // parent.
            Assert.Equal(Scalar("SELECT UI_OBJECT_LINK_ID FROM UI_OBJECT_LINKS WHERE UI_ID = {0}::int AND OBJECT_ID = 1560501", sUIId), Scalar("SELECT PARENT_UI_OBJECT_LINK_ID FROM UI_OBJECT_LINKS WHERE UI_ID = {0}::int AND OBJECT_ID = 1560502", sUIId));
        }
    }
}
