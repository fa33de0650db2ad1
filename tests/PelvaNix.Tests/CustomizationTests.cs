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
    /// <summary>Job 6: customised screens, made on CUICustomization after ManageLogin as a host does.</summary>
    public class CustomizationTests
    {
        private static CUICustomization SignedIn(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return new CUICustomization(ref oBaton);
        }


        /// <summary>A system screen (a list screen of object type 5) to customise.</summary>
        private static int SystemScreen(int iUIId)
        {
            Query("INSERT INTO UI_MASTER (UI_ID, UI_DESCRIPTION, UI_TYPE, OBJECT_TYPE, UI_CATEGORY, SYSTEM_UI_ID, UI_ACCESSIBILITY, STATUS) VALUES ({0}, {1}, 2, 5, 1, {0}, 1, 1) ON CONFLICT DO NOTHING RETURNING UI_ID",
                  iUIId.ToString(), "System screen " + iUIId);
            return iUIId;
        }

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
            CUICustomization oCustomization = SignedIn(9920, out CBaton oBaton);
            int iParent = SystemScreen(992000);
            string sDescription = "My screen " + Guid.NewGuid().ToString("N").Substring(0, 8);
            ReturnCode eCreated = oCustomization.ManageCustomUI(Screen(iParent, sDescription));
            Assert.True(eCreated == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            int iUIId = Convert.ToInt32(Query("SELECT UI_ID FROM UI_MASTER WHERE UI_DESCRIPTION = {0}", sDescription).Rows.Cast<DataRow>().Single()[0]);

            DataResponse oDetails = new DataResponse();
            DataRequest oRequest = new DataRequest { objectProperties = new List<ObjectProperty>
            {
                new ObjectProperty { PROPERTY = "UI_ID", PROPERTY_VALUE = iUIId },
                new ObjectProperty { PROPERTY = "UI_PROPERTIES", PROPERTY_VALUE = new List<int> { (int)UICustomization.UIDataOptions.UI_HEADER_DETAILS, (int)UICustomization.UIDataOptions.UI_OBJECT_LINKS } }
            } };
            Assert.True(oCustomization.GetUIDetails(oRequest, ref oDetails) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            List<BaseDataType> oHeader = oDetails.DataList["UI_HEADER"].Single();
            Func<List<BaseDataType>, string, object> fnField = (r, s) => r.First(f => string.Equals(f.FieldName, s, StringComparison.OrdinalIgnoreCase)).Value;
            Assert.Equal(sDescription, fnField(oHeader, "UI_DESCRIPTION"));
            Assert.Equal(iParent, Convert.ToInt32(fnField(oHeader, "PARENT_UI_ID")));
            Assert.Equal(2, Convert.ToInt32(fnField(oHeader, "UI_TYPE")));   // copied from the parent
            Assert.Equal((int)UICustomization.Category.DetailsUI, Convert.ToInt32(fnField(oHeader, "UI_CATEGORY")));
            List<BaseDataType> oLink = oDetails.DataList["UI_OBJECT_LINKS"].Single();
            Assert.Equal(1, Convert.ToInt32(fnField(oLink, "IS_DEFAULT")));
            Assert.Equal((int)UICustomization.Priority.UI, Convert.ToInt32(fnField(oLink, "PRIORITY")));
        }

        [Fact]
        public void ScreenWithADescriptionTakenForTheSameParentOrAnUnknownParentIsRefused()
        {
            CUICustomization oCustomization = SignedIn(9921, out CBaton oBaton);
            int iParent = SystemScreen(992100);
            string sDescription = "Shared name " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(ReturnCode.Success, oCustomization.ManageCustomUI(Screen(iParent, sDescription)));

            Assert.NotEqual(ReturnCode.Success, oCustomization.ManageCustomUI(Screen(iParent, sDescription)));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("description already exists"));
            Assert.NotEqual(ReturnCode.Success, oCustomization.ManageCustomUI(Screen(992199, "Orphan " + sDescription)));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not exist"));
            Assert.Equal(1, Query("SELECT UI_ID FROM UI_MASTER WHERE UI_DESCRIPTION LIKE {0}", "%" + sDescription).Rows.Count);
        }
    }
}
