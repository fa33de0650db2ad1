/*
 * Groups query numbers by area, one nested type per area; each type restarts at 1, so a number
 * names a query only together with its type, and a caller must pick the type that matches the bank
 * it reads from. Most groups are enums, cast to int at use; Functions holds int constants instead.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CChecklist.GetAssignedChecklists.cs, CMaster.ManageOrigin.cs, CTimeSheet.SubmitTimeSheet.cs and others.
    /// </summary>
    public static class CSQLBank
    {
        /// <summary>
        /// Calendar, Discipline, Order, Personnel, Role and System each hold a single member at 1.
        /// </summary>
        public enum Calendar
        {
            DAYS_CALENDAR = 1,
        }
        public enum Discipline
        {
            DISCIPLINE_CODE_RESULTANT = 1,
        }
        public enum FN_CHECKLIST_ASSIGN
        {
            GET_CHECKLIST_ASSIGN_DETAILS_DETAILS = 1,
            GET_CHECKLIST_ASSIGN_HEADER_DETAILS = 2,
        }
        /// <summary>
        /// A static class of const int rather than an enum, so its members are ints already and are
        /// copied into callers when they compile; fifteen task rule numbers, 1 to 15.
        /// </summary>
        public static class Functions
        {
            public const int GetAllTaskRules = 1;
            public const int GetBMIActualQty = 2;
            public const int GetMaxPreviousActualValue = 3;
            public const int GetNextPreviousActualValue = 4;
            public const int GetNextPreviousTaskRuleEarnedValue = 5;
            public const int GetParentPlannedValueIOValidation = 6;
            public const int GetPlannedValueIOValidation = 7;
            public const int GetRuleCount = 8;
            public const int GetTaskDates = 9;
            public const int GetTaskRule = 10;
            public const int GetTaskRuleCountOutput2 = 11;
            public const int TaskRuleGetLastRuleCompletionPercentage = 12;
            public const int TaskRuleGetMaxLastRuleCompletionPercentage = 13;
            public const int TaskRuleGetProgessType = 14;
            public const int ValidateCheckDuplicateTaskRuleId = 15;
        }
        public enum Generic
        {
            ACTIVITY_DETAILS = 1,
            GROUP_DETAILS = 2,
        }
        public enum Order
        {
            PROJECT_DETAILS = 1,
        }
        public enum Personnel
        {
            LOGIN_EVENTS = 1,
        }
        public enum Role
        {
            ROLE_LIST = 1,
        }
        /// <summary>
        /// Inside CSQLBank the simple name System binds to this enum, not to the System namespace,
        /// so code placed in this class that needs the namespace has to write global::System.
        /// </summary>
        public enum System
        {
            SYS_CONFIG = 1,
        }
        public enum TimeSheetSQL
        {
            EP_TIMESHEET_BUSINESS_ROLES = 1,
            EP_TIMESHEET_GET_ORDER_ID = 2,
            EP_TIMESHEET_UPDATE_STATUS = 3,
            EP_TIMESHEET_UPDATE_TIME_SHEET_STATUS = 4,
        }
        public enum WBS
        {
            WBS_TASK_PARENT_PROJECTS = 1,
            WBS_TASK_RESOURCE_LIST_FOR_EXPORT = 2,
        }
        /// <summary>
        /// The e-prefixed groups are enums as well and also restart at 1, so
        /// eFinance.eDeleteVendorApproveAuth and eMaster.eDeleteOrigin share the number 1.
        /// </summary>
        public enum eFinance
        {
            eDeleteVendorApproveAuth = 1,
            eDeleteVendorPaymentTerms = 2,
            eUpdateOriginWrenchXchangeDetails = 3,
        }
        /// <summary>
        /// Twelve numbers, with the two lower-case counter members last at 11 and 12.
        /// </summary>
        public enum eMaster
        {
            eDeleteOrigin = 1,
            eDeleteOriginLocationLink = 2,
            eDeleteOriginLocationLinkAll = 3,
            eDeleteOriginSpecialisationLink = 4,
            eDeleteOriginSpecialisationLinkAll = 5,
            eDeleteOriginWrenchXchangeDetails = 6,
            eGetOriginTypeDetails = 7,
            eInsertOriginLocationLink = 8,
            eInsertOriginSpecialisationLink = 9,
            eUpdateMastersMaster = 10,
            e_added_wrench_xchange_counter = 11,
            e_update_wrench_xchange_counter = 12,
        }
        public enum eVendor
        {
            eDeleteVendorBankDetails = 1,
            eDeleteVendorContactPerson = 2,
            eDeleteVendorCoverageArea = 3,
            eDeleteVendorDocPrinting = 4,
            eDeleteVendorDoctype = 5,
            eDeleteVendorRegistration = 6,
            eDeleteVendorServices = 7,
        }
        public enum eVendorPortal
        {
            eGetOriginLocationLinkedData = 1,
        }
    }
}
