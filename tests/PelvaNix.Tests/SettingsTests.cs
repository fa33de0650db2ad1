/*
 * Exercises the host's settings services: the recent-items list, control settings saved and read
 * through the gateway, personal settings, the address book and copying folder menus. Most tests
 * sign in with SignedIn, which fills a CBaton from a token opened by TestSession. That baton is
 * passed by ref to each CUtility built afterwards, so refusals the assertions look for collect in
 * its Messages. Gateway calls carry the token in each request instead. Results are read back
 * through the services' own readers, with Field picking one named column from a row, or by direct
 * SQL through TestSession.
 */
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using Objects = Wrench_Shared.CEnumerator.Objects;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Control settings and the recent-items list, as the host calls them.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Fails the test at once unless ManageLogin accepts the session opened for this login id,
        /// so callers always get a baton that holds a signed-in user; bIdle is only the ref flag
        /// the call requires and is not checked.
        /// </summary>
        private static CBaton SignedIn(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return oBaton;
        }

        /// <summary>
        /// Reads the whole recent list with an empty request and keeps only rows whose OBJECT_TYPE
        /// is PROJECTS, in the order returned, so tests can compare ids by position. Both columns
        /// are cast straight to int, so a value that is not a boxed int throws here.
        /// </summary>
        private static List<int> RecentProjects(CUtility oUtility)
        {
            DataResponse oList = oUtility.GetRecentList(new DataRequest());
            return oList.DataList["RecentList"].Where(r => (int)Field(r, "OBJECT_TYPE") == (int)Objects.PROJECTS).Select(r => (int)Field(r, "OBJECT_ID")).ToList();
        }

        private static object Field(List<BaseDataType> oRow, string sName)
        {
            // Matches the column name without regard to case; First throws when no field has that
            // name, so a missing column fails the test instead of yielding null.
            return oRow.First(f => string.Equals(f.FieldName, sName, System.StringComparison.OrdinalIgnoreCase)).Value;
        }

        [Fact]
        public void RecentListKeepsTheLatestOpenedObjectsFirst()
        {
            CBaton oBaton = SignedIn(9200);
            CUtility oUtility = new CUtility(ref oBaton);
            // Opens 920001, then 920002, then 920001 again: the repeat must move the first project
            // back to the front rather than add a second entry.
            foreach (int iProject in new[] { 920001, 920002, 920001 })
            {
                Assert.Equal(ReturnCode.Success, oUtility.ManageRecentList(new RecentList { OBJECT_ID = iProject, OBJECT_TYPE = (int)Objects.PROJECTS, GROUP_TYPE = 1 }));
            }
            List<int> lstRecent = RecentProjects(oUtility);
            // After the three opens the expected front is 920001 (latest), then 920002; Take(2)
            // ignores older projects already on this user's list.
            Assert.Equal(new[] { 920001, 920002 }, lstRecent.Take(2));
            // Assert.Single with an expected value checks that 920001 occurs exactly once, so the
            // repeat did not duplicate it.
            Assert.Single(lstRecent, 920001);
        }

        [Fact]
        public void RecentListRefusesAnUnknownObjectTypeAndKeepsOnlyTheConfiguredLength()
        {
            CBaton oBaton = SignedIn(9201);
            CUtility oUtility = new CUtility(ref oBaton);
            // An OBJECT_TYPE that matches no known object is refused, and the refusal shows up in
            // the baton's messages mentioning the object type.
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageRecentList(new RecentList { OBJECT_ID = 920100, OBJECT_TYPE = -12345, GROUP_TYPE = 1 }));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("object type"));

            // Seven more projects are opened in ascending order, more than the list keeps.
            for (int iProject = 920101; iProject <= 920107; iProject++)
            {
                Assert.Equal(ReturnCode.Success, oUtility.ManageRecentList(new RecentList { OBJECT_ID = iProject, OBJECT_TYPE = (int)Objects.PROJECTS, GROUP_TYPE = 1 }));
            }
            // Only the five newest remain, newest first, 920107 down to 920103; the five equals
            // the NUMBER_OF_OPENED_PROJECTS value the control-setting tests keep in SYS_CONFIG.
            Assert.Equal(new[] { 920107, 920106, 920105, 920104, 920103 }, RecentProjects(oUtility));
        }

        /// <summary>
        /// Sends one ControlSetting on the SYSTEM object (OBJECT_ID 0) with a single config id and
        /// value, and returns the gateway's per-process response, so callers check ProcessDetails
        /// for status and errors. The value is typed object so a non-numeric value can be sent.
        /// </summary>
        private static ProcessResponse SaveSystemSetting(string sToken, int iConfigId, object oValue)
        {
            return new GateWay.CUtility().SaveControlSettings(new ControlSettingRequest
            {
                Token = sToken,
                oControlSettings = new List<ControlSetting> { new ControlSetting
                {
                    PROCESS_ID = 1,
                    oControlSettingMain = new ControlSettingMain { OBJECT_ID = 0, OBJECT_TYPE_ID = (int)Objects.SYSTEM },
                    oConfig = new List<Config> { new Config { CONFIG_ID = iConfigId, VALUE = oValue } }
                } }
            });
        }

        [Fact]
        public void SavedControlSettingIsStoredAndReadBackThroughTheGateway()
        {
            string sToken = TestSession.Open(9210);
            // The finally block puts the length back to 5 even when an assertion fails, since the
            // recent-list and refusal tests expect that value.
            try
            {
                ProcessResponse oSaved = SaveSystemSetting(sToken, 901, 6);
                // One detail per process id in order; the setting was saved under process 1, the last.
                Assert.Equal((int)ReturnCode.Success, oSaved.ProcessDetails.Last().ProcessStatus);
                CBaton oBaton = new CBaton();
                int iLength = -1;
                // Reads the column directly to confirm config 901 was written to
                // SYS_CONFIG.NUMBER_OF_OPENED_PROJECTS; iLength starts at -1, which the assertion
                // would reject if left as is.
                new CDBManager(ref oBaton).GetFieldValue("SYS_CONFIG", "NUMBER_OF_OPENED_PROJECTS", ref iLength);
                Assert.Equal(6, iLength);

                // Filters on object type and config id; matching settings come back as rows under
                // the key Settings.
                DataResponse oRead = new GateWay.CUtility().GetControlSettings(new DataRequest
                {
                    Token = sToken,
                    objectProperties = new List<ObjectProperty>
                    {
                        new ObjectProperty { PROPERTY = "OBJECT_TYPE_ID", PROPERTY_VALUE = (int)Objects.SYSTEM },
                        new ObjectProperty { PROPERTY = "CONFIG_ID", PROPERTY_VALUE = 901 }
                    }
                });
                // Assert.Single returns the only row and fails if the filter matched none or
                // several.
                List<BaseDataType> oSetting = Assert.Single(oRead.DataList["Settings"]);
                Assert.Equal("NUMBER_OF_OPENED_PROJECTS", Field(oSetting, "CONFIG_FIELD_NAME"));
                // Convert.ToInt32 lets the check hold whether VALUE comes back as a number or as
                // text.
                Assert.Equal(6, System.Convert.ToInt32(Field(oSetting, "VALUE")));

                // A project level's revision series (4901, object type 10, the level's OBJECT read by DOCUMENTLIBRARY #3) goes to DP_LEVEL_PROJECT.
                TestSession.Query("INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (9210, 1, 490, 2, 'P9210', 'Projects', 'P9210') RETURNING GENO_KEY");
                // The save writes a column of this level's row, which the check below reads, so
                // the row must exist first.
                TestSession.Query("INSERT INTO DP_LEVEL_PROJECT (GENO_KEY) VALUES (9210) RETURNING GENO_KEY");
                // Object type 10, OBJECT_ID 9210, config 4901, value 7; the response is not
                // inspected, the column read below is the check.
                new GateWay.CUtility().SaveControlSettings(new ControlSettingRequest { Token = sToken, oControlSettings = new List<ControlSetting> { new ControlSetting { PROCESS_ID = 1,
                    oControlSettingMain = new ControlSettingMain { OBJECT_ID = 9210, OBJECT_TYPE_ID = 10 }, oConfig = new List<Config> { new Config { CONFIG_ID = 4901, VALUE = 7 } } } } });
                // Compared as text so the check does not depend on the column's numeric type.
                Assert.Equal("7", TestSession.Scalar("SELECT PROJECT_REVISION_SERIES_ID FROM DP_LEVEL_PROJECT WHERE GENO_KEY = 9210").ToString());

                // A user's settings (object type 20, USER_SETTINGS) are read back for that user (CONFIGURATION_SETUP #246 finds him); an unknown user is refused.
                int iUserId = System.Convert.ToInt32(TestSession.Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"));
                // Saves config 333 = 1 for ADMIN's user row under object type 20; only the
                // read-back below checks it.
                new GateWay.CUtility().SaveControlSettings(new ControlSettingRequest { Token = sToken, oControlSettings = new List<ControlSetting> { new ControlSetting { PROCESS_ID = 1,
                    oControlSettingMain = new ControlSettingMain { OBJECT_ID = iUserId, OBJECT_TYPE_ID = 20 }, oConfig = new List<Config> { new Config { CONFIG_ID = 333, VALUE = 1 } } } } });
                // Filtering on object type, user id and config id narrows the result to that one
                // setting.
                DataResponse oUser = new GateWay.CUtility().GetControlSettings(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> {
                    new ObjectProperty { PROPERTY = "OBJECT_TYPE_ID", PROPERTY_VALUE = 20 }, new ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = iUserId }, new ObjectProperty { PROPERTY = "CONFIG_ID", PROPERTY_VALUE = 333 } } });
                List<BaseDataType> oUserSetting = Assert.Single(oUser.DataList["Settings"]);
                // Name and value are compared together as one tuple.
                Assert.Equal(("AUTHORIZE_ALL_PROJECTS", 1), (Field(oUserSetting, "CONFIG_FIELD_NAME"), System.Convert.ToInt32(Field(oUserSetting, "VALUE"))));
                // For user id 999999 the reader returns no data at all: DataList itself is empty,
                // not just an empty Settings list.
                DataResponse oNoUser = new GateWay.CUtility().GetControlSettings(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> {
                    new ObjectProperty { PROPERTY = "OBJECT_TYPE_ID", PROPERTY_VALUE = 20 }, new ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = 999999 } } });
                Assert.Empty(oNoUser.DataList);
            }
            finally
            {
                CBaton oBaton = new CBaton();
                // Restores the length of 5 that the other tests assert.
                new CDBManager(ref oBaton).ExecuteSQL("UPDATE SYS_CONFIG SET NUMBER_OF_OPENED_PROJECTS = 5");
            }
        }

        [Fact]
        public void ControlSettingThatIsUnknownOrNotANumberIsRefused()
        {
            string sToken = TestSession.Open(9211);
            // Config 999999 matches no setting; no process detail may report success.
            ProcessResponse oUnknown = SaveSystemSetting(sToken, 999999, 3);
            Assert.DoesNotContain(oUnknown.ProcessDetails, d => d.ProcessStatus == (int)ReturnCode.Success);
            // A known config with a non-numeric value is refused too, but with a different
            // message, as checked below.
            ProcessResponse oNotANumber = SaveSystemSetting(sToken, 901, "many");
            Assert.DoesNotContain(oNotANumber.ProcessDetails, d => d.ProcessStatus == (int)ReturnCode.Success);
            // Errors are gathered across all process details, since the message may sit on any of
            // them.
            Assert.Contains(oUnknown.ProcessDetails.SelectMany(d => d.Errors), e => e.Contains("999999 is not known"));
            Assert.Contains(oNotANumber.ProcessDetails.SelectMany(d => d.Errors), e => e.Contains("could not be stored"));
            // A setting without its PROCESS_ID fails in the gateway, which reports the failure with its text (DATAGATEWAY 1).
            ProcessResponse oNoProcess = new GateWay.CUtility().SaveControlSettings(new ControlSettingRequest { Token = sToken, oControlSettings = new List<ControlSetting> { new ControlSetting() } });
            // The gateway reports the failure as an error that starts with this fixed prefix
            // followed by the failure's text.
            Assert.Contains(oNoProcess.ProcessDetails.SelectMany(d => d.Errors), e => e.StartsWith("The request could not be completed: "));

            CBaton oBaton = new CBaton();
            int iLength = -1;
            // Neither refused save may have changed the stored length, which stays at 5.
            new CDBManager(ref oBaton).GetFieldValue("SYS_CONFIG", "NUMBER_OF_OPENED_PROJECTS", ref iLength);
            Assert.Equal(5, iLength);
        }

        [Fact]
        public void PersonalSettingsAndAddressBookOfAUserAreSaved()
        {
            // A user of its own, signed in below through UserTests.OpenAs under login id 15500;
            // its settings and address book are what this test writes.
            TestSession.Query("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LOGIN_ID) VALUES ('K.SETTINGS', 'Settings user', 15500) RETURNING USER_ID");
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(UserTests.OpenAs(15500, "K.SETTINGS"), ref bIdle));
            CUtility oUtility = new CUtility(ref oBaton);

            // The service hands out an empty DataSet in the input schema; the caller adds rows to
            // INPUT_MAIN and passes it back.
            System.Data.DataSet oSettings = oUtility.GetSchemaManagePersonalSettings();
            System.Data.DataRow oRow = oSettings.Tables["INPUT_MAIN"].NewRow();
            // PROCESS_ID 1 and the user's LOGIN_NAME identify the row; the other three values are
            // checked below.
            oRow["PROCESS_ID"] = 1; oRow["LOGIN_NAME"] = "K.SETTINGS"; oRow["ALERT_INTERVAL"] = 15; oRow["DEFAULT_CHECK_OUT_PATH"] = "/tmp/checkout"; oRow["TRACK_MAIL"] = 1;
            oSettings.Tables["INPUT_MAIN"].Rows.Add(oRow);
            Assert.Equal(ReturnCode.Success, oUtility.ManagePersonalSettings(oSettings));
            // The values land in two tables: alert interval and checkout path on USER_MSTR, mail
            // tracking on USER_PERSONAL_SETTINGS, joined by login name.
            Assert.Equal(new object[] { 15, "/tmp/checkout", 1 }, TestSession.Query("SELECT M.ALERT_INTERVAL, M.DEFAULT_CHECK_OUT_PATH, S.TRACK_MAIL FROM USER_MSTR M JOIN USER_PERSONAL_SETTINGS S ON S.LOGIN_NAME = M.LOGIN_NAME WHERE M.LOGIN_NAME = 'K.SETTINGS'").Rows[0].ItemArray);
            System.Data.DataSet oNoRow = oUtility.GetSchemaManagePersonalSettings();
            // A fresh schema with no INPUT_MAIN row is refused with a message ending in the text
            // below.
            Assert.NotEqual(ReturnCode.Success, oUtility.ManagePersonalSettings(oNoRow));
            Assert.Contains(oBaton.Messages, m => m.ToString().EndsWith("The master data is missing."));

            System.Data.DataSet oBook = oUtility.GetSchemaManageAddressBook();
            // Rows are filled by position, so the values must follow the schema's column order:
            // process id, object type USER, the owner's login name, then -1.
            oBook.Tables["INPUT_MAIN"].Rows.Add(1, (int)Objects.USER, "K.SETTINGS", -1);
            // The leading 1 ties each address row to the main row with the same process id.
            oBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(1, "Jo", "jo@example.org", "Engineer", "ACME", "123");
            oBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(1, "Kim", "kim@example.org", "Buyer", "ACME", "456");
            Assert.Equal(ReturnCode.Success, oUtility.ManageAddressBook(ref oBook));
            // The book is read back for the USER object and login name, and both stored addresses
            // are expected in this order.
            Assert.Equal(new object[] { "jo@example.org", "kim@example.org" }, oUtility.GetAddressBookDetails((int)Objects.USER, "K.SETTINGS").Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r["EMAIL_ADDRESS"]).ToArray());
            // The same DataSet is reused, so earlier rows are cleared first or they would be sent
            // again.
            oBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Clear();
            oBaton.Messages.Clear();
            // An entry whose name and other details are empty is refused, and its address is not
            // stored.
            oBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(1, "", "lee@example.org", "", "", "");
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageAddressBook(ref oBook));
            Assert.Null(TestSession.Scalar("SELECT EMAIL_ADDRESS FROM EMAIL_ADDRESS_BOOK_MST WHERE EMAIL_ADDRESS = 'lee@example.org'"));
            // Two entries changed to one address (in either case) in one request are refused.
            oBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Clear();
            foreach (string sName in new[] { "jo", "kim" })
            {
                // Each update row carries the process id, the EMAIL_ADDRESS_ID looked up for the
                // entry, its name and a new address; the two new addresses differ only in case.
                oBook.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows.Add(1, TestSession.Scalar("SELECT EMAIL_ADDRESS_ID FROM EMAIL_ADDRESS_BOOK_MST WHERE EMAIL_ADDRESS = '" + sName + "@example.org' AND OBJECT_ID = '15500'"), sName, sName == "jo" ? "lou@example.org" : "LOU@example.org", "", "", "");
            }
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageAddressBook(ref oBook));
            // The case-insensitive match confirms that neither update was applied.
            Assert.Null(TestSession.Scalar("SELECT EMAIL_ADDRESS FROM EMAIL_ADDRESS_BOOK_MST WHERE upper(EMAIL_ADDRESS) = 'LOU@EXAMPLE.ORG'"));
        }

        [Fact]
        public void MenusOfAFolderAreCopiedToAnother()
        {
            CBaton oBaton = SignedIn(15501);
            // Two menu rows for folder 15501: menus 5 and 6 at order 1 and 2.
            TestSession.Query("INSERT INTO MENU_SETTINGS (MENU_SETTINGS_ID, LOGIN_NAME, GROUP_ID, MENU_ID, MENU_ORDER, PRIMARY_PIN, SETTINGS_TYPE, OBJECT_ID) VALUES (1550101, 'ADMIN', -1, 5, 1, 0, 1, 15501), (1550102, 'ADMIN', -1, 6, 2, 1, 1, 15501) RETURNING MENU_SETTINGS_ID");
            // Copying from 15501 to 15502 must succeed and reproduce the menus in the same order.
            Assert.Equal(ReturnCode.Success, new CUtility(ref oBaton).CopyPasteSFMenus(15501, 15502));
            Assert.Equal(new object[] { 5, 6 }, TestSession.Query("SELECT MENU_ID FROM MENU_SETTINGS WHERE OBJECT_ID = 15502 ORDER BY MENU_ORDER").Rows.Cast<System.Data.DataRow>().Select(r => r[0]).ToArray());
            // No menu rows were inserted for 15503 here, and copying from it is not a success.
            Assert.NotEqual(ReturnCode.Success, new CUtility(ref oBaton).CopyPasteSFMenus(15503, 15504));
        }
    }
}
