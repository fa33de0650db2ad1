namespace PelvaNix
{
    public partial class CProjects
    {
        #region ManageResource names

        /// <summary>Header table of ManageResource's input (GetSchemaManageResource) and of the schemas it fills.</summary>
        private const string C_INPUT_MAIN = "INPUT_MAIN";
        /// <summary>Internal users to attach to the order.</summary>
        private const string C_ADD_ORDER_RESOURCES = "ADD_ORDER_RESOURCES";
        /// <summary>Internal users of the order whose rights change.</summary>
        private const string C_UPDATE_ORDER_RESOURCES = "UPDATE_ORDER_RESOURCES";
        /// <summary>Internal users to detach from the order.</summary>
        private const string C_REMOVE_ORDER_RESOURCES = "REMOVE_ORDER_RESOURCES";
        /// <summary>External contacts to attach to the order.</summary>
        private const string C_ADD_ORDER_RESOURCES_EXTERNAL = "ADD_ORDER_RESOURCES_EXTERNAL";
        /// <summary>External contacts of the order to change.</summary>
        private const string C_UPDATE_ORDER_RESOURCES_EXTERNAL = "UPDATE_ORDER_RESOURCES_EXTERNAL";
        /// <summary>External contacts to detach from the order.</summary>
        private const string C_REMOVE_ORDER_RESOURCES_EXTERNAL = "REMOVE_ORDER_RESOURCES_EXTERNAL";
        /// <summary>Address book input (CUtility.GetSchemaManageAddressBook): addresses to add.</summary>
        private const string C_INPUT_ADD_EMAIL_ADDRESS = "INPUT_ADD_EMAIL_ADDRESS";
        /// <summary>Address book input: addresses to change.</summary>
        private const string C_INPUT_UPDATE_EMAIL_ADDRESS = "INPUT_UPDATE_EMAIL_ADDRESS";
        /// <summary>Address book input: addresses to remove.</summary>
        private const string C_INPUT_REMOVE_EMAIL_ADDRESS = "INPUT_REMOVE_EMAIL_ADDRESS";
        /// <summary>Drive access input (CUtility.GetSchemaCreateWindowsAffectivityFlag): users to grant or revoke.</summary>
        private const string C_INPUT_USER_SECURITY = "INPUT_USER_SECURITY";
        /// <summary>Table of the order settings.</summary>
        private const string C_CONFIG_ORDER = "CONFIG_ORDER";

        /// <summary>Columns of INPUT_MAIN (and of the resource rows) read by ManageResource.</summary>
        private static class InputManageResource
        {
            public const string Order_Id = "ORDER_ID";
            public const string Allow_Timelog = "ALLOW_TIMELOG";
            public const string Cost_Per_Hour = "COST_PER_HOUR";
        }

        /// <summary>Columns of ADD_ORDER_RESOURCES/UPDATE_ORDER_RESOURCES, also the columns of ORDER_RESOURCES.</summary>
        private static class InputManageResourceAddOrderResources
        {
            public const string Order_Id = "ORDER_ID";
            public const string Login_Name = "LOGIN_NAME";
            public const string Position_Code = "POSITION_CODE";
            public const string Budgeted_Duration = "BUDGETED_DURATION";
            public const string Allow_Timelog = "ALLOW_TIMELOG";
            public const string Edit_WBS = "EDIT_WBS";
            public const string Edit_Project = "EDIT_PROJECT";
            public const string Calendar_Id = "CALENDAR_ID";
            public const string Cost_Per_Hour = "COST_PER_HOUR";
        }

        /// <summary>Columns of REMOVE_ORDER_RESOURCES and of the external rows.</summary>
        private static class InputManageResourceRemoveOrderResources
        {
            public const string Login_Name = "LOGIN_NAME";
            public const string Email_Address_Id = "EMAIL_ADDRESS_ID";
        }

        /// <summary>Columns of UPDATE_ORDER_RESOURCES.</summary>
        private static class InputManageResourcesUpdateOrderResources
        {
            public const string Allow_Timelog = "ALLOW_TIMELOG";
            public const string Calendar_Id = "CALENDAR_ID";
            public const string Cost_Per_Hour = "COST_PER_HOUR";
            public const string Mail_FETCH_ON = "MAIL_FETCH_ON";
        }

        /// <summary>Right columns of ADD_ORDER_RESOURCES (and of ORDER_RESOURCES).</summary>
        private class InputAddResources
        {
            public const string Edit_CST_BUDGET = "EDIT_CST_BUDGET";
            public const string Edit_CST_CMTMNT = "EDIT_CST_CMTMNT";
            public const string Edit_CST_CHG_ORD = "EDIT_CST_CHG_ORD";
            public const string Appr_Rej_CST_CHG_ORD = "APPR_REJ_CST_CHG_ORD";
            public const string Edit_CST_CR = "EDIT_CST_CR";
            public const string Edit_RISK = "EDIT_RISK";
            public const string Edit_SNAG = "EDIT_SNAG";
            public const string Edit_ISSUE = "EDIT_ISSUE";
            public const string Edit_NCR_QUALITY = "EDIT_NCR_QUALITY";
            public const string Edit_NCR_SAFETY = "EDIT_NCR_SAFETY";
            public const string Manage_BOQ = "MANAGE_BOQ";
            public const string View_CST = "VIEW_CST";
        }

        /// <summary>Right columns of UPDATE_ORDER_RESOURCES: the same as on add.</summary>
        private class InputUpdateResources : InputAddResources
        {
        }

        /// <summary>Tables and columns ManageResource reads and writes.</summary>
        private static class DBMembers
        {
            public const string USER_MSTR = "USER_MSTR";
            public const string USER_ID = "USER_ID";
            public const string LOGIN_ID = "LOGIN_ID";
            public const string USER_AUTHENTICATION_DETAILS = "USER_AUTHENTICATION_DETAILS";
            public const string WINDOWS_USER_NAME = "WINDOWS_USER_NAME";
            public const string ORDER_RESOURCES = "ORDER_RESOURCES";
            public const string ORDER_RESOURCES_EXT = "ORDER_RESOURCES_EXT";
            public const string CONFIG_INTEGRATION = "CONFIG_INTEGRATION";
            public const string PROJECT_ENQUIRY = "PROJECT_ENQUIRY";
            public const string PROJECT_MANAGER = "PROJECT_MANAGER";
        }

        /// <summary>Columns of CONFIG_ORDER.</summary>
        private static class CConfigOrder
        {
            public const string AUTO_ADD_USER_ROLE = "AUTO_ADD_USER_ROLE";
        }

        /// <summary>Columns of CONFIG_INTEGRATION.</summary>
        private static class CConfigIntegration
        {
            public const string INTEGRATE_WRENCH_DRIVE = "INTEGRATE_WRENCH_DRIVE";
        }

        #endregion
    }
}
