using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Meeting groups the enums below and the numbers callers read from it directly.</summary>
        public static class Meeting
        {
            /// <summary>SQL numbers of the meeting minutes (bank Modules.MEETING).</summary>
            public enum ModuleList
            {
                Minutes_Minute_Details = 3001,
                Minutes_Actionee = 3002,
                Minutes_Non_Invitee = 3003,
                Minutes_Attachments = 3004,
                Minutes_Comments = 3005,
                Meeting_Minute_Fetch = 20249,
                Get_Meeting = 20250,
                Approve_minutes = 20251,
                Minutes_By_Id = 20252,
                Scheduled_Count = 20253,
                PreReSchedule_Count = 20254,
            }
            public const int GetEscalationResults = 1;
            public const int GetItemComments = 30003;
            public const int GetMeeting = 3;
            public const int GetMinuteDetails = 4;
            public const int GetMinutesAttachments = 5;
            public const int GetUserType = 6;
            public const int LoadMinutesOfMeeting = 7;
            public const int MeetingCannotBeUnMarked = 8;
            public const int MEETING_NO_ACCESS = 9;
            public const int MEETING_NOT_AVAILABLE = 10;
            public const int mnNoData = 11;
            public const int ObjectNull = 12;
            public const int Unhandled = 13;
            public const int USER_NOT_AUTHORIZED = 14;
            /// <summary>AccessType values as the callers name them; spellings of one name are aliases.</summary>
            public enum AccessType
            {
                EXTERNAL = MeetingAccessType.Hybrid,
                INTERNAL = MeetingAccessType.Internal,
            }
            /// <summary>ActioneeType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ActioneeType
            {
                NS = 1,
                SU = 2,
            }
            /// <summary>AttendeeStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum AttendeeStatus
            {
                INVITED = MeetingUserInvitationStatus.Unattended,
            }
            /// <summary>Commit values as the callers name them; spellings of one name are aliases.</summary>
            public enum Commit
            {
                APPROVE_MEETING = 1,
                CHANGE_MINUTES_STATUS = 30089,
                SIGNOFF_MEETING = 3,
            }
            /// <summary>CommonCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum CommonCode
            {
                Checked = 1,
                Closed = 2,
                HighPriority = 3,
            }
            /// <summary>ConfigOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum ConfigOperations
            {
                REPLY_MINUTES = 1,
            }
            /// <summary>GetMeetingPropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum GetMeetingPropertyType
            {
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                Agenda = 1,
                CommentID = MinutesComments,
                ExternalUserId = 3,
                LogId = 4,
                MailOperationLinkId = 5,
                MeetingAgenda = Agenda,
                MEETING_AGENDA_ID = Agenda,
                MeetingExternalUserId = ExternalUserId,
                MEETING_EXT_USER_ID = ExternalUserId,
                MeetingId = 10,
                MEETING_MINUTES_ESCALATION = MinutesEscalation,
                MEETING_SETTING_ID = MeetingType,
                MeetingType = 13,
                Minutes = MinutesId,
                MinutesComments = 15,
                MinutesEscalation = 16,
                MinutesId = 17,
            }
            /// <summary>InvitationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum InvitationStatus
            {
                ACCEPTED = 1,
            }
            /// <summary>Meeting_Process values as the callers name them; spellings of one name are aliases.</summary>
            public enum Meeting_Process
            {
                M_in_process = (int)CEnumerator.MeetingStatus.Scheduled,
            }
            /// <summary>MeetingAccessType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingAccessType
            {
                Hybrid = 1,
                Internal = 2,
                Private = 3,
                PrivateandBenchDAEQcharge = 4,
                Type_Invitation = 5,
                Type_Rsvp = 6,
            }
            /// <summary>MeetingAttendeeType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingAttendeeType
            {
                Actionee = 1,
                Invitee = 2,
            }
            /// <summary>MeetingHeader values as the callers name them; spellings of one name are aliases.</summary>
            public static class MeetingHeader
            {
                public const string FLD_MEETING_ID = "MEETING_ID";
                public const string FLD_MEETING_REF_NO = "MEETING_REF_NO";
                public const string FLD_STATUS = "STATUS";
                public const string TABLE_NAME = "MEETING_HEADER";
                public const string FLD_LAST_EDITED_ON = "LAST_EDITED_ON";
                public const string FLD_LAST_EDITED_BY = "LAST_EDITED_BY";
            }
            /// <summary>MeetingMinutesStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingMinutesStatus
            {
                PUBLISHED = 1,
                RELEASED = 2,
            }
            /// <summary>MeetingProperty values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingProperty
            {
                MeetingAgenda = 1,
                MeetingAttachments = 2,
                MeetingDelvarables = 3,
                MeetingDetails = 4,
                MeetingEscalationDetails = 5,
                MeetingExternalUsers = 6,
                MeetingUsers = 7,
                MinutesActionieeData = 8,
                MinutesAttachments = 9,
                MinutesDetails = 10,
                MinutesNonInviteeData = 11,
                QuickNotes = 12,
            }
            /// <summary>MeetingStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingStatus
            {
                APPROVED = 10,
                Created = (int)CEnumerator.MeetingStatus.Scheduled,
                DRAFT = Created,
                Planning = 4,
            }
            /// <summary>MeetingUser values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingUser
            {
                Organizer = 0,
                Participant = 1,
            }
            /// <summary>MeetingUserInvitationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingUserInvitationStatus
            {
                Accepted = 1,
                Unattended = 2,
            }
            /// <summary>MeetingUsers values as the callers name them; spellings of one name are aliases.</summary>
            public static class MeetingUsers
            {
                public const string FLD_LOGIN_NAME = "LOGIN_NAME";
                public const string FLD_MEETING_ID = "MEETING_ID";
                public const string FLD_USER_TYPE = "USER_TYPE";
                public const string TABLE_NAME = "MEETING_USERS";
            }
            /// <summary>MeetingUserStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingUserStatus
            {
                Accepted = 1,
                ACTIVE = 2,
                Declined = 3,
            }
            /// <summary>MeetingUserType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingUserType
            {
                ABSENT = 1,
                CHAIR = 2,
                Organizer = MeetingUser.Organizer,
                PRESENT = 4,
            }
            /// <summary>MeetingUserTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingUserTypes
            {
                MEETING_CHAIRED_BY_1 = 1,
                MINUTES_SECRETARY = 2,
                SECRETARY = 3,
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                EXCEPTION_OCCURED = 1,
                MEETING_ID_IS_INVALID = 2,
                MINUTE_ID_IS_INVALID = 3,
                NO_DATA_FOUND_FOR_THE_GIVEN_ID = 4,
                OPERATION_ID_IS_INVALID = 5,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                ATTENDEE_NOT_ACKNOWLEDGED = 1,
                CAN_NOT_APPROVE_MEETING_UNPUBLISHED_MINUTES = 2,
                CHECK_MINUTE_CHECKED = 3,
                INACTIVE_ADMIN_CANT_COMMENT = 4,
                INTERNAL_EXC_OCCURED = 5,
                MEETING_DOES_EXIST = 6,
                METHOD_ARGUMENT_NULL = 7,
                MINUTES_NOT_CLOSED_FOR_COMMENTING = 8,
                NO_ATTENDEES_INVITED = 17,
                NO_MINUTES_FOR_MEETING = 10,
                NO_MINUTES_RELEASED = 11,
                NOT_AUTHORISED_TO_APPROVE_MEETING = 12,
                NOT_AUTHORISED_TO_PUBLISH_MEETING = 13,
                RECORD_IS_NOT_EDITABLE = 14,
                REQUIRED_PARAM_NULL = 15,
                UNINVITED_USER_COMMENT = 16,
            }
            /// <summary>MinuteActioneeStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum MinuteActioneeStatus
            {
                Approved = 1,
            }
            /// <summary>MinuteCompletionType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MinuteCompletionType
            {
                Item = 1,
            }
            /// <summary>MinuteStatuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum MinuteStatuses
            {
                Completed = 1,
                Not_Played = 2,
                Skipped = 3,
            }
            /// <summary>MinutesWorkflowStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum MinutesWorkflowStatus
            {
                Active = 1,
                List = 2,
            }
            /// <summary>NextAction values as the callers name them; spellings of one name are aliases.</summary>
            public enum NextAction
            {
                Completed = (int)CEnumerator.MinutesStatus.Completed,
                Reject = (int)CEnumerator.MinuteStatus.WaitingForReOpening,
                Reopen = (int)CEnumerator.MinutesStatus.Pending,
            }
            /// <summary>NonInviteeType values as the callers name them; spellings of one name are aliases.</summary>
            public enum NonInviteeType
            {
                Minute = 1,
                MinuteAdmin = 2,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                Accept = 1,
                Acknowledge = 2,
                AcknowledgeMsg = 3,
                ADD_MEETING_INVITEE = 4,
                ADD_MEETING_MINUTES = 5,
                ADD_MEETING_NON_INVITEE = 6,
                // ReAssignMeeting hands the users it marks so to UpdateMeeting, which adds those at Operation.ADD and removes
                // those at Operation.DELETE.
                ADD_MEETING_USER = CEnumerator.Operation.ADD,
                AddMinutes = 8,
                APPROVE_MEETING = 9,
                APPROVE_MINUTE = 26,
                APPROVE_MINUTES = 11,
                Approve_Or_Reject_Meeting = 12,
                ATTACH = 13,
                ATTACH_MINUTE = 14,
                // CloseMeeting (the gateway's Close) is the entry that cancels a scheduled meeting: the cancel is a close.
                CANCEL_MEETING = Close,
                CANCEL_MINUTE = 16,
                Close = 17,
                CLOSE_MEETING = 18,
                CLOSE_MINUTE = 19,
                COMMENTING_MINUTE = 20,
                CommentMinutes = 21,
                COMPLETE_MINUTE = 22,
                CompleteMinutes = 23,
                Create = 24,
                CREATE_MEETING = 25,
                CreateMeeting = CREATE_MEETING,
                CREATE_MINUTE = 10,
                CreateMOM = 27,
                CreateMsg = 28,
                CreateNewMeeting = 29,
                Decline = 30,
                Declined = 31,
                Delete = 32,
                DELETE_MEETING_USER = CEnumerator.Operation.DELETE,
                DELETE_MINUTE = 34,
                Edit = 35,
                EDIT_MEETING_MINUTES = 36,
                ForcePause = 37,
                forwardmom = 38,
                HOLD_MINUTE = 39,
                HOLD_MINUTES = 40,
                MANAGE_MINUTES_ATTACHMENT = 41,
                ManageQuickNotes = 42,
                MarkAttendance = 43,
                MEETING_ACCEPT = 44,
                MEETING_MARK_CANCEL = 45,
                MEETING_MARK_CLOSE = 46,
                MEETING_MINUTE_MARK_CANCEL = 47,
                MEETING_MINUTE_MARK_CLOSE = 48,
                MEETING_MINUTE_REMINDER = 49,
                MEETING_MINUTES_APPROVE = 50,
                MEETING_PARTICIPANT = 51,
                Meeting_Removed = 52,
                MeetingReserveeSend = 53,
                MeetingScheduleByReservee = 54,
                MEETING_START = 55,
                MEETING_USER_TYPE = 56,
                MINUTES_COMMENT = 57,
                MINUTES_HOLD = 58,
                MODIFY_MINUTE = 59,
                NONE = 0,
                NotCompletebtnclicked = 60,
                NotifyCalendarRsvp = 61,
                NotifyCalendarRsvpRequest = 62,
                OpenMinutes = 63,
                POSTPONE_MEETING = 64,
                Process = 65,
                Processed = 66,
                Publish = 67,
                ReAssign = 68,
                RE_ASSIGN_MEETING = 69,
                REJECT_MINUTE = 70,
                RejectMinutes = 71,
                Remark = 72,
                REMOVE_MEETING_INVITEE = 73,
                REMOVE_MEETING_NON_INVITEE = 74,
                REMOVE_MINUTE = 75,
                REOPEN_MINUTE = 76,
                ReqLoadGeneration = 77,
                ReqLoadUpload = 78,
                Reschedule = 79,
                RescheduleNotify = 80,
                RescheduleNotifyNoTouch = 81,
                RESEND_MEETING_CANCEL_POSTPONE_INVITATION = 82,
                RESEND_MEETING_INVITATION = 83,
                RESUME_MINUTE = 84,
                RESUME_MINUTES = 85,
                ResumeMinutes = RESUME_MINUTES,
                Schedule = 86,
                SCHEDULE_MEETING = 87,
                SEND_MINUTES_EMAIL = 88,
                SEND_SAVE_MINUTES_EMAIL = 89,
                UNKNOWN = 90,
                UnMarkAttendance = 91,
                UPDATE = 92,
                UPDATE_ACTIVE_MEETING = 93,
                __UpdateMeeting__ = 94,
                UPDATE_MINUTE = 95,
                UpdateMOM = 96,
                UpdateMOMMsg = 97,
                Upload = 98,
                User_Attendance_Mark = 99,
                User_Attendance_Unmark = 100,
                View = 101,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                DeleteMeetingInviteeDocumentTypesByMeetingId = 1,
                GetMeetingById = 30090,
                GetMeetingInviteesByMeetingId = 3,
                UpdateMeetingInviteeStatusByMeetingIdAndUserName = 4,
                UpdateMeetingStatus = 5,
            }
            /// <summary>SecretaryUserStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum SecretaryUserStatus
            {
                Creator = 1,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                NOMINAL = 1,
            }
            /// <summary>Select values as the callers name them; spellings of one name are aliases.</summary>
            public enum Select
            {
                GET_CONFIG_SETTINGS_COUNT = 30094,
                GET_MEETING_ATTENDEE_INVITED = 30093,
                GET_MEETING_USERS = 30095,
                GET_MINUTES = 30096,
                GET_MINUTES_STATUS = 30097,
                GET_RELEASED_MINUTES_COUNT = 30098,
            }
            /// <summary>SPDMLOPERATION values as the callers name them; spellings of one name are aliases.</summary>
            public enum SPDMLOPERATION
            {
                // ValidateUpdateMinutes checks the actionees and non-invitees that UpdateMinute then adds (8) and removes (9).
                ADD = 8,
                DELETE = 9,
                // It checks as edited the escalations that UpdateMinute edits (35); nothing else reads EDIT.
                EDIT = 35,
            }
            /// <summary>SPId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SPId
            {
                DELETE_ALL_MINUTES_ACTIONEE = 1,
                DELETE_ALL_MINUTES_ASSIGNMENTS = 2,
                DELETE_ALL_MINUTES_COMMENTS = 3,
                DELETE_ALL_MINUTES_ESCALATION = 4,
                DELETE_ALL_MINUTES_ESCALATIONS = 5,
                DELETE_ALL_MINUTES_NONINVITEES = 6,
                DELETE_MINUTES_ACTIONEE = 7,
                DELETE_MINUTES_ASSIGNMENTS = 8,
                DELETE_MINUTES_ESCALATION = 9,
                DELETE_MINUTES_NONINVITEE = 10,
                UPDATE_MINUTES = 11,
                UPDATE_MINUTES_ESCALATION = 12,
                DELETE_MINUTES = 13,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GetMeetingByID = 1,
                GetMeetingByIDAndUser = 30091,
                GetMeetingExternalUsers = 3,
                GetMeetingUsers = 4,
                MarkAttendance_MEETING_EXTERNAL_USER = 5,
                MarkAttendance_MEETING_HEADER = 6,
                MarkAttendance_MEETING_USER = 7,
                MarkAttendance_MEETING_USER_EMAIL_SENT = 8,
            }
            /// <summary>SQLCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLCodes
            {
                X_MEETING_USER = 1,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GET_AGENDA_BY_MEETING_ID = 1,
                GET_MEETING = 30092,
                GET_MEETING_DELIVERABLES = 3,
                GET_MEETING_EXT_USERS = 4,
                GET_MEETING_MEMBERS = 5,
                GET_MEETING_MINUTES = 6,
                GET_MEETING_MINUTES_BY_MEETING_ID_MINUTE_ID = 7,
                GET_MEETING_MINUTES_REPLY_TEMPLATE = 8,
                GetUserType = 9,
            }
            /// <summary>Stages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Stages
            {
                For_Scheduling = 1,
                For_Scheduling_Approval = 2,
            }
            /// <summary>States values as the callers name them; spellings of one name are aliases.</summary>
            public enum States
            {
                Approved = MeetingStatus.APPROVED,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                // ValidateUpdateMinutes reads the meeting's STATUS under these names: the statuses MeetingStatus writes.
                Cancelled = CEnumerator.MeetingStatus.Cancelled,
                Completed = CEnumerator.MeetingStatus.Completed,
                Draft = CEnumerator.MeetingStatus.Saved,
                NACompleted = 7,
                Rescheduled = 5,
                Scheduled = CEnumerator.MeetingStatus.Scheduled,
            }
            /// <summary>Statuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum Statuses
            {
                In_Progress = 1,
                New = (int)CEnumerator.MeetingStatus.Saved,
                Paused = 3,
                Rejected = 9,
            }
            /// <summary>SubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubOperations
            {
                ADMIN = 1,
                ADMIN_EXTERNAL = 2,
                CHAIRMAN = 3,
                CHAIRMAN_EXTERNAL = 4,
                CO_CHAIRMAN = 5,
                CO_CHAIRMAN_EXTERNAL = 6,
                GENERIC = 7,
                MEETING_MARK_CANCEL = 8,
                MEETING_MARK_CLOSE = 9,
                MEETING_MINUTE_MARK_CANCEL = 10,
                MEETING_MINUTE_MARK_CLOSE = 11,
                MEETING_MINUTE_REMINDER = 12,
                OBSERVER = 13,
                OBSERVER_EXTERNAL = 14,
                PARTICIPANT = 15,
                SCRIBE = 16,
                SCRIBE_EXTERNAL = 17,
            }
            /// <summary>UserType values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserType
            {
                ADMIN = 1,
                CHAIRMAN = 2,
                CO_CHAIRMAN = 3,
                INVITEE = 4,
                OBSERVER = 5,
                OWNER = 6,
                PARTICIPANT = 7,
                SCRIBE = 8,
                START_UP_OR_OWNER = 9,
            }
            /// <summary>UserTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserTypes
            {
                Approver = CEnumerator.MeetingUserTypes.Approver,
                Manager = 2,
            }
        }
    }
}
