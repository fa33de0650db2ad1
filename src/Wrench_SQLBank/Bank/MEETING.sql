--#2 GetMeetingDetails (and ValidateCreateMinutes, which compares a minute's due date with START_TIME): the meeting {0} with its order, access type, status and start
SELECT MEETING_ID, ORDER_ID, MEETING_ACCESS_TYPE, STATUS, START_TIME FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#16 GetMeetingDetails MEETING_DETAILS: the header of meeting {0}
SELECT MEETING_ID, MEETING_REF_NO, SUBJECT, START_TIME, END_TIME, ORDER_ID, ADDL_DETAILS, STATUS, VENUE, CLOSE_ON_ALL_ITEM_CLOSE,
       MEETING_ACCESS_TYPE, MEETING_TYPE_ID, CREATED_ON, CREATED_BY, LAST_EDITED_ON, LAST_EDITED_BY
FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#19 GetMeetingDetails MEETING_USERS: the users of meeting {0} with their names
SELECT MU.MEETING_ID, MU.LOGIN_NAME, U.USER_NAME, MU.USER_TYPE, MU.STATUS, MU.COMMENTS, MU.BOARD_ID, MU.ACKNOWLEDGE_ON, MU.CREATED_ON, MU.CREATED_BY
FROM MEETING_USERS MU LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(MU.LOGIN_NAME) WHERE MU.MEETING_ID = {0} ORDER BY MU.USER_TYPE, MU.LOGIN_NAME
--#3001 GetMinutesDetails MINUTES_DETAILS: the minute {0} with its meeting
SELECT M.MINUTES_ID, M.MEETING_ID, H.MEETING_REF_NO, M.TITLE, M.DESCRIPTION, M.DUE_DATE, M.REMARKS, M.PRIORITY, M.REF_MINUTES_ID, M.AGENDA_ID,
       M.COMPLETION_TYPE, M.STATUS, M.CREATED_ON, M.CREATED_BY, M.LAST_EDITED_ON, M.LAST_EDITED_BY
FROM MEETING_MINUTES M LEFT JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID WHERE M.MINUTES_ID = {0}
--#3002 GetMinutesDetails MINUTES_ACTIONIEE: the actionees of minute {0} with their names
SELECT A.MINUTES_ID, A.ACTIONEE, U.USER_NAME, A.ACTIONEE_TYPE, A.STATUS
FROM MEETING_MINUTES_ACTIONEE A LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(A.ACTIONEE) WHERE A.MINUTES_ID = {0} ORDER BY A.ACTIONEE
--#3003 GetMinutesDetails MINUTES_NON_INVITEE: the users outside the meeting who see minute {0}
SELECT N.MINUTES_ID, N.LOGIN_NAME, U.USER_NAME FROM MEETING_MINUTES_NON_INVITEE N LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(N.LOGIN_NAME) WHERE N.MINUTES_ID = {0} ORDER BY N.LOGIN_NAME
--#3004 GetMinutesDetails MINUTES_ATTACHMENTS: the attachments of minute {0}
SELECT MINUTES_ID, OBJECT_ID, OBJECT_TYPE, ATTACHMENT_TYPE, INT_REV_NO, VERSION_NO, ATTACHMENT_DESCRIPTION, CREATED_ON, CREATED_BY
FROM MEETING_MINUTES_ATTACHMENTS WHERE MINUTES_ID = {0}
--#3005 GetMinutesDetails MINUTES_COMMENTS: the comments on minute {0}, oldest first
SELECT COMMENT_ID, MINUTES_ID, COMMENTS, OPERATION_TYPE, USER_ID, COMMENTED_ON FROM MEETING_MINUTES_COMMENTS WHERE MINUTES_ID = {0} ORDER BY COMMENT_ID
--#39 the user {1} of meeting {0}: a row when he is in the meeting; USER_STATUS 1 (SecretaryUserStatus.Creator) for its organiser
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS, CASE WHEN USER_TYPE = 0 THEN 1 ELSE 0 END AS USER_STATUS
FROM MEETING_USERS WHERE MEETING_ID = {0} AND upper(LOGIN_NAME) = upper('{1}')
--#73 GetMeetingActionItemsCount: the action items given to user {0} on minutes not closed (Minute.Statuses.CLOSED 2)
SELECT COUNT(*) AS ACTION_ITEMS_COUNT FROM MEETING_MINUTES_ACTIONEE A JOIN MEETING_MINUTES M ON M.MINUTES_ID = A.MINUTES_ID
WHERE upper(A.ACTIONEE) = upper('{0}') AND COALESCE(M.STATUS, 0) <> 2
--#3 ProcessMomEscalation: the escalations now due (the minute's due date plus DURATION days passed, the minute not closed) of user {0} {1} ("=" and an id, or "<>" and a blank for all)
SELECT E.MINUTES_ESCALATION_ID, E.MINUTES_ID, E.MEETING_ID, E.USER_ID, U.LOGIN_NAME, E.DURATION, M.TITLE, M.DUE_DATE, M.STATUS
FROM MEETING_MINUTES_ESCALATION E JOIN MEETING_MINUTES M ON M.MINUTES_ID = E.MINUTES_ID LEFT JOIN USER_MSTR U ON U.USER_ID = E.USER_ID
WHERE COALESCE(CAST(E.USER_ID AS varchar), '') {0} '{1}' AND COALESCE(M.STATUS, 0) <> 2
  AND M.DUE_DATE + COALESCE(E.DURATION, 0) * interval '1 day' < now() ORDER BY E.MEETING_ID, E.MINUTES_ID
--#9@CMeeting.UpdateMeeting UpdateMeeting UPDATE_MEETING_HEADER: the set statement {0} on meeting {1}
UPDATE MEETING_HEADER SET {0} WHERE MEETING_ID = {1}
--#6@CMeeting.UpdateMeeting UpdateMeeting SEND_MEETING_DETAILS_EMAIL: marks meeting {0} for the mail of its changed details
UPDATE MEETING_HEADER SET SEND_MAIL = 1 WHERE MEETING_ID = {0}
--#7@CMeeting.UpdateMeeting UpdateMeeting SEND_MEETING_USER_ADDED_EMAIL: the mail of the user {1} of type {2} just added to meeting {0} is due (as #8@CMeeting.UnMarkAttendance)
UPDATE MEETING_USERS SET EMAIL_SENT = 0 WHERE MEETING_ID = {0} AND upper(LOGIN_NAME) = upper('{1}') AND USER_TYPE = {2}
--#4@CMeeting.UpdateMeeting UpdateMeeting DELETE_MEETING_USERS: removes the user {1} of type {2} from meeting {0}
DELETE FROM MEETING_USERS WHERE MEETING_ID = {0} AND upper(LOGIN_NAME) = upper('{1}') AND USER_TYPE = {2}
--#5@CMeeting.UpdateMeeting UpdateMeeting DELETE_MEETING_USERS_EXTERNAL: removes the external user {1} from meeting {0}
DELETE FROM MEETING_EXT_USERS WHERE MEETING_ID = {0} AND upper(EXTERNAL_EMAIL_ID) = upper('{1}')
--#3@CMeetings ValidateScheduleMeeting GetMeetingRoomsOfManager: a row when login {1} reserved meeting {0} (its organiser)
SELECT MEETING_ID, LOGIN_NAME FROM MEETING_USERS WHERE MEETING_ID = {0} AND upper(LOGIN_NAME) = upper('{1}') AND USER_TYPE = 0
--#6@CMeetings ScheduleMeeting UpdateMeetingHeaderStatus: the set statement {0} on meeting {1}
UPDATE MEETING_HEADER SET {0} WHERE MEETING_ID = {1}
--#7@CMeetings ScheduleMeeting UpdateDirectoryMemberCode: the set statement {0} on the user {2} of meeting {1}
UPDATE MEETING_USERS SET {0} WHERE MEETING_ID = {1} AND upper(LOGIN_NAME) = upper('{2}')
--#8@CMeetings ScheduleMeeting GetMeetingHeader: the header of meeting {0}
SELECT MEETING_ID, MEETING_REF_NO, SUBJECT, START_TIME, END_TIME, STATUS, VENUE FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#20249@CMeeting.ValidateCloseMinutes ValidateApprovetMinutes Meeting_Minute_Fetch: the minute {0} with its meeting, status and description
SELECT MINUTES_ID, MEETING_ID, STATUS, DESCRIPTION FROM MEETING_MINUTES WHERE MINUTES_ID = {0}
--#20250@CMeeting.ValidateCloseMinutes ValidateApprovetMinutes Get_Meeting: the meeting {0} with its status
SELECT MEETING_ID, MEETING_REF_NO, STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#20251@CMeeting.ValidateCloseMinutes ApproveMinute Approve_minutes: the set statement {0} on minute {1}
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
--#20252@CMeeting.ValidateCloseMinutes ValidateCloseMinutes Minutes_By_Id: the minute {0} with its description and status
SELECT MINUTES_ID, MEETING_ID, DESCRIPTION, STATUS AS MINUTES_STATUS FROM MEETING_MINUTES WHERE MINUTES_ID = {0}
--#20253@CMeeting.ValidateCloseMinutes ValidateCloseMinutes Scheduled_Count: 1 when minute {0} has an actionee, else 0
SELECT CASE WHEN EXISTS (SELECT 1 FROM MEETING_MINUTES_ACTIONEE WHERE MINUTES_ID = {0}) THEN 1 ELSE 0 END AS CNT
--#20254@CMeeting.ValidateCloseMinutes ValidateCloseMinutes PreReSchedule_Count: a row when the login {1} (a quoted literal) is a user of the meeting of minute {0}
SELECT M.MINUTES_ID, U.LOGIN_NAME FROM MEETING_MINUTES M JOIN MEETING_USERS U ON U.MEETING_ID = M.MEETING_ID
WHERE M.MINUTES_ID = {0} AND upper(U.LOGIN_NAME) = upper({1})
--#30209@CMeetings ValidateCloseMeeting GetResponsiblePersons: the users of meeting {0} with their types
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE FROM MEETING_USERS WHERE MEETING_ID = {0}
--#30090@CMeeting.CloseMeeting GetMeetingById: the header of meeting {0}
SELECT MEETING_ID, MEETING_REF_NO, SUBJECT, START_TIME, END_TIME, STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#1@CMeeting.CloseMeeting DeleteMeetingInviteeDocumentTypesByMeetingId: the document types given to the invitees of meeting {0}
DELETE FROM MEETING_INVITEE_DOCUMENT_TYPES WHERE MEETING_ID = {0}
--#5@CMeeting.CloseMeeting UpdateMeetingStatus: the set statement {0} on meeting {1}
UPDATE MEETING_HEADER SET {0} WHERE MEETING_ID = {1}
--#3@CMeeting.CloseMeeting GetMeetingInviteesByMeetingId: the users of meeting {0}
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS FROM MEETING_USERS WHERE MEETING_ID = {0}
--#4@CMeeting.CloseMeeting UpdateMeetingInviteeStatusByMeetingIdAndUserName: the set statement {0} on the user {2} of meeting {1}
UPDATE MEETING_USERS SET {0} WHERE MEETING_ID = {1} AND upper(LOGIN_NAME) = upper('{2}')
--#4@CMeeting.ValidateMarkAttendance ValidateMeetingDecline GetMeetingByIDDecline: the header of meeting {0}
SELECT MEETING_ID, MEETING_REF_NO, STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#6@CMeeting.ValidateMarkAttendance ValidateMeetingDecline GetMeetingByUsers: the users of meeting {0} with their type, status and attendance
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS, COALESCE(ATTENDED, 0) AS ATTENDED FROM MEETING_USERS WHERE MEETING_ID = {0}
--#9@CMeeting.ValidateMarkAttendance MeetingDecline UpdateMeetingStaus: the set statement {0} on meeting {1}
UPDATE MEETING_HEADER SET {0} WHERE MEETING_ID = {1}
--#10@CMeeting.ValidateMarkAttendance MeetingDecline UpdateUserStatus: the set statement {0} on the user {2} of meeting {1}
UPDATE MEETING_USERS SET {0} WHERE MEETING_ID = {1} AND upper(LOGIN_NAME) = upper('{2}')
--#5@CMeeting.ValidateMarkAttendance ValidateMarkAttendance GetMeetingByIDMarkAttendance: the header of meeting {0}
SELECT MEETING_ID, MEETING_REF_NO, STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#3@CMeeting.ValidateMarkAttendance ValidateMarkAttendance FindUserInMeeting: the user {1} of meeting {0}
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS FROM MEETING_USERS WHERE MEETING_ID = {0} AND upper(LOGIN_NAME) = upper('{1}')
--#8@CMeeting.ValidateMarkAttendance ValidateMarkAttendance GetMeetingUsers: the users of meeting {0}
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS, COALESCE(ATTENDED, 0) AS ATTENDED FROM MEETING_USERS WHERE MEETING_ID = {0}
--#7@CMeeting.ValidateMarkAttendance ValidateMarkAttendance GetMeetingExternalUsers: the external users of meeting {0}
SELECT MEETING_ID, EXTERNAL_EMAIL_ID FROM MEETING_EXT_USERS WHERE MEETING_ID = {0}
--#6@CMeeting.UnMarkAttendance MarkAttendance_MEETING_HEADER: the set statement {0} on meeting {1}
UPDATE MEETING_HEADER SET {0} WHERE MEETING_ID = {1}
--#7@CMeeting.UnMarkAttendance MarkAttendance_MEETING_USER: the set statement {0} on the user {2} of meeting {1}
UPDATE MEETING_USERS SET {0} WHERE MEETING_ID = {1} AND upper(LOGIN_NAME) = upper('{2}')
--#8@CMeeting.UnMarkAttendance MarkAttendance_MEETING_USER_EMAIL_SENT: the attendance mail of user {1} of meeting {0} is due again
UPDATE MEETING_USERS SET EMAIL_SENT = 0 WHERE MEETING_ID = {0} AND upper(LOGIN_NAME) = upper('{1}')
--#5@CMeeting.UnMarkAttendance MarkAttendance_MEETING_EXTERNAL_USER: the set statement {0} on the external user {2} of meeting {1}
UPDATE MEETING_EXT_USERS SET {0} WHERE MEETING_ID = {1} AND EXTERNAL_EMAIL_ID = '{2}'
--#1@CMeeting.UnMarkAttendance ValidateUnMarkAttendance GetMeetingByID: the header of meeting {0}
SELECT MEETING_ID, MEETING_REF_NO, STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#30091@CMeeting.UnMarkAttendance ValidateUnMarkAttendance GetMeetingByIDAndUser: the user {1} of meeting {0}
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS, COALESCE(ATTENDED, 0) AS ATTENDED FROM MEETING_USERS WHERE MEETING_ID = {0} AND upper(LOGIN_NAME) = upper('{1}')
--#4@CMeeting.UnMarkAttendance ValidateUnMarkAttendance GetMeetingUsers: the users of meeting {0}
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS, COALESCE(ATTENDED, 0) AS ATTENDED FROM MEETING_USERS WHERE MEETING_ID = {0}
--#3@CMeeting.UnMarkAttendance ValidateUnMarkAttendance GetMeetingExternalUsers: the external users of meeting {0}
SELECT MEETING_ID, EXTERNAL_EMAIL_ID, COALESCE(ATTENDED, 0) AS ATTENDED FROM MEETING_EXT_USERS WHERE MEETING_ID = {0}
--#1@CMeeting.RejectMeeting ManageQuickNotes: the set statement {0} (the quick notes) on the user {2} of meeting {1}
UPDATE MEETING_USERS SET {0} WHERE MEETING_ID = {1} AND upper(LOGIN_NAME) = upper('{2}')
--#30097@CMeeting.ApproveMeeting ValidateApproveMeeting GET_MINUTES_STATUS: the minutes of meeting {0} with their status
SELECT MINUTES_ID, STATUS FROM MEETING_MINUTES WHERE MEETING_ID = {0}
--#30096@CMeeting.ApproveMeeting ValidateApproveMeeting GET_MINUTES: the minutes of meeting {0}
SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0}
--#1@CMeeting.ApproveMeeting ApproveMeeting APPROVE_MEETING: the set statement {0} on meeting {1}
UPDATE MEETING_HEADER SET {0} WHERE MEETING_ID = {1}
--#3@CMeeting.ApproveMeeting ApproveMeeting SIGNOFF_MEETING: the users of meeting {0} sign it off
UPDATE MEETING_USERS SET SIGNOFF_ON = now() WHERE MEETING_ID = {0} AND SIGNOFF_ON IS NULL
--#30089@CMeeting.ApproveMeeting ApproveMeeting CHANGE_MINUTES_STATUS: the minutes of meeting {0} get status {1}
UPDATE MEETING_MINUTES SET STATUS = {1} WHERE MEETING_ID = {0}
--#30094@CMeeting.ApproveMeeting ApproveMeeting GET_CONFIG_SETTINGS_COUNT: the project of meeting {0} when its settings keep an approved meeting open (approval mandatory for meetings)
SELECT O.ORDER_ID FROM ORDER_MASTER O JOIN MEETING_HEADER H ON H.ORDER_ID = O.ORDER_ID WHERE H.MEETING_ID = {0} AND COALESCE(O.APPROVAL_MANDATORY_FOR_MEETING, 0) = 1
--#30093@CMeeting.ApproveMeeting ValidatePublishMeeting GET_MEETING_ATTENDEE_INVITED: the users of meeting {0} still at invitation status {1}
SELECT MEETING_ID, LOGIN_NAME, STATUS FROM MEETING_USERS WHERE MEETING_ID = {0} AND STATUS = {1}
--#30095@CMeeting.ApproveMeeting ValidatePublishMeeting GET_MEETING_USERS: the users of meeting {0} with their types
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS FROM MEETING_USERS WHERE MEETING_ID = {0}
--#30098@CMeeting.ApproveMeeting ValidatePublishMeeting GET_RELEASED_MINUTES_COUNT: the minutes of meeting {0} released (MeetingMinutesStatus.RELEASED 2)
SELECT COUNT(*) AS CNT FROM MEETING_MINUTES WHERE MEETING_ID = {0} AND STATUS = 2
--#1002@CMeeting.PublishMeeting PublishMeeting: the set statement {0} on meeting {1}
UPDATE MEETING_HEADER SET {0} WHERE MEETING_ID = {1}
--#7@CMeeting.ProcessMomEscalation ValidateProcessMeeting ValidateProcessMeetingStatus: meeting {0} with its status and whether its project wants meetings approved
SELECT H.MEETING_ID, H.STATUS, O.APPROVAL_MANDATORY_FOR_MEETING FROM MEETING_HEADER H LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE H.MEETING_ID = {0}
--#6@CMeeting.ProcessMomEscalation ValidateProcessMeeting ValdateUserRoleForProcessMeeting: the users of meeting {0} with their types
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE FROM MEETING_USERS WHERE MEETING_ID = {0}
--#1@CMeeting.ProcessMomEscalation ValidateProcessMeeting GetAgendaCommentsCountByStatus: the agenda items of meeting {0} with their status and minutes
SELECT AGENDA_ID, MEETING_ID, STATUS, MINUTES_ID FROM MEETING_AGENDA WHERE MEETING_ID = {0}
--#30094@CMeeting.ProcessMomEscalation ValidateProcessMeeting GetAllMinutesStatus: the minutes of meeting {0} with their status
SELECT MINUTES_ID, STATUS FROM MEETING_MINUTES WHERE MEETING_ID = {0}
--#4@CMeeting.ProcessMomEscalation ValidateProcessMeeting GetProcessMeetingValidationCriticalAttendeesCount: the users of meeting {0} whose attendance is marked
SELECT COUNT(*) AS CNT FROM MEETING_USERS WHERE MEETING_ID = {0} AND COALESCE(ATTENDED, 0) = 1
--#9@CMeetings ProcessMeeting ValidateMeetingOnProcess: meeting {0} when it is still at status {1} (scheduled, its participants cancelled)
SELECT MEETING_ID, STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0} AND STATUS = {1}
--#10@CMeetings ProcessMeeting GetMeetingCancelledUsers: meeting {0} with its reference and the users who declined it (MeetingUserStatus.Declined 3)
SELECT H.MEETING_ID, H.MEETING_REF_NO, U.LOGIN_NAME FROM MEETING_HEADER H LEFT JOIN MEETING_USERS U ON U.MEETING_ID = H.MEETING_ID AND U.STATUS = 3 WHERE H.MEETING_ID = {0}
--#11@CMeetings ProcessMeeting UpSetMeetingCancelledUsers: the users of meeting {0} who declined get status {1} (cancelled)
UPDATE MEETING_USERS SET STATUS = {1} WHERE MEETING_ID = {0} AND STATUS = 3
--#12@CMeetings ProcessMeeting GetDirectoryKeyAndCodeOfLoginName: the users of meeting {0} with their codes
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, STATUS FROM MEETING_USERS WHERE MEETING_ID = {0}
--#13@CMeetings ProcessMeeting UpdateMeetingDirectoMemberStatus: the users of meeting {0} who attended get status {1} (the meeting took place)
UPDATE MEETING_USERS SET STATUS = {1} WHERE MEETING_ID = {0} AND COALESCE(ATTENDED, 0) = 1
--#14@CMeetings ProcessMeeting GetMeetingParticipantIncompletedMembers: the users of meeting {0} who attended and are not yet marked as having taken part (status 2)
SELECT MEETING_ID, LOGIN_NAME FROM MEETING_USERS WHERE MEETING_ID = {0} AND COALESCE(ATTENDED, 0) = 1 AND COALESCE(STATUS, 0) <> 2
--#1@CMeeting.GetMeetingTypeOperationLinkDetails GetMeetingTypeOperationLinkDetails MEETING_TYPE_DETAILS: meeting type {0} with the mail templates linked to its meeting operations
SELECT L.MEETING_TYPE_ID, T.MEETING_TYPE_NAME, L.MEETING_OPERATION_ID, L.MAIL_TEMPLATE_ID, M.TEMPLATE_NAME
FROM MEETING_TYPE_MAIL_OPERATION_LINK L JOIN MEETING_TYPE_MASTER T ON T.MEETING_TYPE_ID = L.MEETING_TYPE_ID LEFT JOIN MAIL_TEMPLATE_MSTR M ON M.MAIL_TEMPLATE_ID = L.MAIL_TEMPLATE_ID
WHERE L.MEETING_TYPE_ID = {0} ORDER BY L.MEETING_OPERATION_ID, L.MAIL_TEMPLATE_ID
--#30092@CMeeting.GetMeetingMail GetMeetingMail GET_MEETING: the header of meeting {0}
SELECT * FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#3@CMeeting.GetMeetingMail GetMeetingMail GET_MEETING_DELIVERABLES: the deliverables of meeting {0}
SELECT OBJECT_ID, OBJECT_TYPE, OBJECT_REV_NO, REMARKS FROM MEETING_DELIVERABLES WHERE MEETING_ID = {0} ORDER BY OBJECT_TYPE, OBJECT_ID
--#5@CMeeting.GetMeetingMail GetMeetingMail GET_MEETING_MEMBERS: the users of meeting {0}, each with the minutes whose id matches {1} ("= 7", or "<> -1" for all) that he is an actionee of
SELECT U.LOGIN_NAME, U.USER_TYPE, U.STATUS AS INVITATION_ACCEPTED, A.MINUTES_ID
FROM MEETING_USERS U LEFT JOIN (SELECT A.MINUTES_ID, A.ACTIONEE FROM MEETING_MINUTES_ACTIONEE A JOIN MEETING_MINUTES M ON M.MINUTES_ID = A.MINUTES_ID WHERE M.MEETING_ID = {0} AND A.MINUTES_ID {1}) A ON A.ACTIONEE = U.LOGIN_NAME
WHERE U.MEETING_ID = {0} ORDER BY U.LOGIN_NAME, A.MINUTES_ID
--#6@CMeeting.GetMeetingMail GetMeetingMail GET_MEETING_MINUTES: the minutes of meeting {0} whose id matches {1}
SELECT MINUTES_ID, TITLE, DESCRIPTION AS MINUTES, DUE_DATE FROM MEETING_MINUTES WHERE MEETING_ID = {0} AND MINUTES_ID {1} ORDER BY MINUTES_ID
--#4@CMeeting.GetMeetingMail GetMeetingMail GET_MEETING_EXT_USERS: the external users of meeting {0}, each with the minutes whose id matches {1} and {2} that he is an actionee of
SELECT E.EXTERNAL_EMAIL_ID, COALESCE(E.USER_TYPE, 0) AS USER_TYPE, A.MINUTES_ID
FROM MEETING_EXT_USERS E LEFT JOIN MEETING_MINUTES_ACTIONEE A ON A.ACTIONEE = E.EXTERNAL_EMAIL_ID AND A.MINUTES_ID {1} AND A.MINUTES_ID IN (SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0} AND MINUTES_ID {2})
WHERE E.MEETING_ID = {0} ORDER BY E.EXTERNAL_EMAIL_ID
--#1@CMeeting.GetMeetingMail GetMeetingMail GET_AGENDA_BY_MEETING_ID: the agenda of meeting {0} numbered in its order (the caller keeps ROW_NUMBER and DESCRIPTION)
SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY SL_NO, AGENDA_ID) AS ROW_NUMBER, DESCRIPTION FROM MEETING_AGENDA WHERE MEETING_ID = {0}) A ORDER BY ROW_NUMBER
--#7@CMeeting.GetMeetingMail GetMeetingMail GET_MEETING_MINUTES_BY_MEETING_ID_MINUTE_ID: the minutes {1} (ids, comma separated) of meeting {0}
SELECT MINUTES_ID, TITLE, DESCRIPTION AS MINUTES, DUE_DATE FROM MEETING_MINUTES WHERE MEETING_ID = {0} AND MINUTES_ID IN ({1}) ORDER BY MINUTES_ID
--#8@CMeeting.GetMeetingMail GetMeetingMail GET_MEETING_MINUTES_REPLY_TEMPLATE: the mail of meeting operation {0} for config operation {1} (the reply to external users)
SELECT SUBJECT, MESSAGE FROM MEETING_MAIL_CONFIG WHERE OPERATION_ID = {0} AND CONFIG_OPERATION = {1}
--#5@CMeeting.RejectMeeting ValidateRejectMeeting MeetingValidateStructured: the header of meeting {0}
SELECT * FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#3@CMeeting.RejectMeeting ValidateRejectMeeting MeetingLogGetStepDetail: the agenda items (steps) of meeting {0} with their status and minutes
SELECT MEETING_ID, STATUS, MINUTES_ID FROM MEETING_AGENDA WHERE MEETING_ID = {0} AND STATUS IS NOT NULL ORDER BY SL_NO
--#30203@CMeeting.RejectMeeting RejectMeeting MeetingHeaderUpdate: the set statement {0} on meeting {1}
UPDATE MEETING_HEADER SET {0} WHERE MEETING_ID = {1}
--#4@CMeeting.RejectMeeting RejectMeeting MeetingUsersDelete: the users of meeting {0} of type {1} (its managers, the resources of the stage it goes back to)
SELECT * FROM MEETING_USERS WHERE MEETING_ID = {0} AND USER_TYPE = {1} ORDER BY LOGIN_NAME
--#17@CMeeting.ValidateCommentMinutes ResumeMinute InsertMinuteStatus: the set statement {0} on minutes {1}
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
--#30005@CMeeting.ValidateCommentMinutes ResumeMinute InsertMinuteHistory: a status history row of minutes {1} by login {2}, with the set statement {0}
INSERT INTO MEETING_MINUTES_STATUS_HISTORY (MINUTES_ID, ACTIONEE) VALUES ({1}, '{2}');
UPDATE MEETING_MINUTES_STATUS_HISTORY SET {0} WHERE HISTORY_ID = (SELECT MAX(HISTORY_ID) FROM MEETING_MINUTES_STATUS_HISTORY WHERE MINUTES_ID = {1})
--#11@CMeeting.ValidateCommentMinutes ValidateCommentMinutes GetMinuteDetails: the minutes {0} with their meeting, description and status
SELECT MINUTES_ID, MEETING_ID, DESCRIPTION, STATUS AS MINUTES_STATUS FROM MEETING_MINUTES WHERE MINUTES_ID = {0}
--#10@CMeeting.ValidateCommentMinutes ValidateCommentMinutes GetEmailFlagValues: the action of login {0} (a quoted literal) on minutes {1} with its status (Meeting.CommonCode.Checked 1: checked)
SELECT MINUTES_ID, ACTIONEE, STATUS FROM MEETING_MINUTES_ACTIONEE WHERE ACTIONEE = {0} AND MINUTES_ID = {1}
--#3@CMeeting.ValidateCommentMinutes ValidateCommentMinutes CheckInvitedUser: login {1} in meeting {0}, USER_STATUS 1 (UserStatus.Active, which the caller wants) unless his account is disabled or deleted (a guest has no account: 1)
SELECT M.LOGIN_NAME, CASE WHEN isnull(U.USERDISABLED, 0) = 0 AND isnull(U.IS_DELETED, 0) = 0 THEN 1 ELSE 0 END AS USER_STATUS FROM MEETING_USERS M LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = M.LOGIN_NAME WHERE M.MEETING_ID = {0} AND M.LOGIN_NAME = '{1}'
--#15@CMeeting.ValidateCommentMinutes CommentingMinutes InsertMinuteCommentHistory: a history row of minutes {1} by login {2} (a comment), with the set statement {0}
INSERT INTO MEETING_MINUTES_STATUS_HISTORY (MINUTES_ID, ACTIONEE) VALUES ({1}, '{2}');
UPDATE MEETING_MINUTES_STATUS_HISTORY SET {0} WHERE HISTORY_ID = (SELECT MAX(HISTORY_ID) FROM MEETING_MINUTES_STATUS_HISTORY WHERE MINUTES_ID = {1})
--#4@CMeeting.ValidateRejectMinutes ValidateReopenMinutes / ValidateRejectMinutes GetMinuteDetails: minute {0} with its meeting, status, remarks and description
SELECT MINUTES_ID, MEETING_ID, STATUS, REMARKS, DESCRIPTION, TITLE FROM MEETING_MINUTES WHERE MINUTES_ID = {0}
--#6@CMeeting.ValidateRejectMinutes ValidateReopenMinutes GetUserType: the user type of login {1} (given quoted) in the meeting of minute {0}
SELECT U.USER_TYPE FROM MEETING_USERS U JOIN MEETING_MINUTES M ON M.MEETING_ID = U.MEETING_ID WHERE M.MINUTES_ID = {0} AND U.LOGIN_NAME = {1}
--#70@CMeeting.CompleteMinute CompleteMinute: the other actionees of minute {0} (not login {1}) who have not completed it yet (no status history row of theirs in MinutesWorkflowStatus.List 2)
SELECT A.ACTIONEE FROM MEETING_MINUTES_ACTIONEE A WHERE A.MINUTES_ID = {0} AND A.ACTIONEE <> '{1}'
AND NOT EXISTS (SELECT 1 FROM MEETING_MINUTES_STATUS_HISTORY H WHERE H.MINUTES_ID = A.MINUTES_ID AND H.ACTIONEE = A.ACTIONEE AND H.STATUS = 2)
--#71@CMeeting.CompleteMinute CompleteMinute: minute {0} when one actionee's completion completes it (COMPLETION_TYPE MinuteCompletionType.Item 1); {1} the acting login, not used
SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MINUTES_ID = {0} AND COMPLETION_TYPE = 1
--#1004@CMeeting.CompleteMinute CompleteMinute / ReOpenMinute / RejectMinute: the set statement {0} on minute {1}
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
--#1021@CMeeting.CompleteMinute CompleteMinute: a status history row of minute {1} by login {2} (his review of the minute), with the set statement {0}
INSERT INTO MEETING_MINUTES_STATUS_HISTORY (MINUTES_ID, ACTIONEE) VALUES ({1}, '{2}');
UPDATE MEETING_MINUTES_STATUS_HISTORY SET {0} WHERE HISTORY_ID = (SELECT MAX(HISTORY_ID) FROM MEETING_MINUTES_STATUS_HISTORY WHERE MINUTES_ID = {1})
--#3@CMeeting.ValidateRejectMinutes ValidateRejectMinutes GetMeeting: the header of meeting {0} (narrowed by the caller to MEETING_ID, STATUS)
SELECT * FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#1005@CMeeting.CompleteMinute ReOpenMinute: the set statement {0} on the completion rows of minute {1} (its status history rows in MinutesWorkflowStatus.List 2), so that its actionees complete it again
UPDATE MEETING_MINUTES_STATUS_HISTORY SET {0} WHERE MINUTES_ID = {1} AND STATUS = 2
--#18 GetMeetingDetails MEETING_ATTACHMENTS: the files attached to meeting {0}, with their names
SELECT A.MEETING_ID, A.FILE_ID, A.REMARKS, F.ORIGINAL_F_NAME FROM MEETING_ATTACHMENTS A LEFT JOIN FILE_INDEX F ON F.FILE_ID = A.FILE_ID WHERE A.MEETING_ID = {0} ORDER BY A.FILE_ID
--#17@CMeeting.GetMeetingDetails GetMeetingDetails MEETING_DELIVARABLES: the deliverables of meeting {0}
SELECT MEETING_ID, OBJECT_ID, OBJECT_TYPE, OBJECT_REV_NO, REMARKS FROM MEETING_DELIVERABLES WHERE MEETING_ID = {0} ORDER BY OBJECT_TYPE, OBJECT_ID
--#20@CMeeting.GetMeetingDetails GetMeetingDetails MINUTES_ACTIONIEE: the actionees of the minutes of meeting {0} with their names
SELECT A.MINUTES_ID, A.ACTIONEE, U.USER_NAME, A.ACTIONEE_TYPE, A.STATUS
FROM MEETING_MINUTES_ACTIONEE A JOIN MEETING_MINUTES M ON M.MINUTES_ID = A.MINUTES_ID LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(A.ACTIONEE)
WHERE M.MEETING_ID = {0} ORDER BY A.MINUTES_ID, A.ACTIONEE
--#21@CMeeting.GetMeetingDetails GetMeetingDetails MINUTES_NON_INVITEE: the users outside meeting {0} who see its minutes
SELECT N.MINUTES_ID, N.LOGIN_NAME, U.USER_NAME FROM MEETING_MINUTES_NON_INVITEE N JOIN MEETING_MINUTES M ON M.MINUTES_ID = N.MINUTES_ID
LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(N.LOGIN_NAME) WHERE M.MEETING_ID = {0} ORDER BY N.MINUTES_ID, N.LOGIN_NAME
--#36@CMeeting.GetMeetingDetails GetMeetingDetails QUICK_NOTES: the quick notes (COMMENTS, as ManageQuickNotes writes them) of login {1} in meeting {0}
SELECT MEETING_ID, LOGIN_NAME, COMMENTS FROM MEETING_USERS WHERE MEETING_ID = {0} AND upper(LOGIN_NAME) = upper('{1}')
--#55@CMeeting.GetMeetingDetails GetMeetingDetails MEETING_EXT_USERS: the external users of meeting {0}
SELECT MEETING_ID, EXTERNAL_EMAIL_ID, USER_TYPE, COALESCE(ATTENDED, 0) AS ATTENDED FROM MEETING_EXT_USERS WHERE MEETING_ID = {0} ORDER BY EXTERNAL_EMAIL_ID
--#58@CMeeting.GetMeetingDetails GetMeetingDetails MEETING_AGENDA: the agenda of meeting {0} in its order
SELECT AGENDA_ID, MEETING_ID, SL_NO, DESCRIPTION, STATUS, MINUTES_ID FROM MEETING_AGENDA WHERE MEETING_ID = {0} ORDER BY SL_NO, AGENDA_ID
--#64@CMeeting.GetMeetingDetails GetMeetingDetails MINUTES_ESCALATION: the escalations set on the minutes of meeting {0} (user and days after the due date)
SELECT E.MINUTES_ESCALATION_ID, E.MINUTES_ID, M.MEETING_ID, E.USER_ID, E.DURATION, E.CREATED_USER_ID, E.CREATED_ON
FROM MEETING_MINUTES_ESCALATION E JOIN MEETING_MINUTES M ON M.MINUTES_ID = E.MINUTES_ID WHERE M.MEETING_ID = {0} ORDER BY E.MINUTES_ID, E.MINUTES_ESCALATION_ID
--#7@CMeeting.ValidateRejectMinutes GetMinutesDetails LoadMinutesOfMeeting MINUTES_DETAILS: the minutes of meeting {0} ({1}, the login, not used: the meeting's reader is checked by GetMeetingDetails)
SELECT M.MINUTES_ID, M.MEETING_ID, H.MEETING_REF_NO, M.TITLE, M.DESCRIPTION, M.DUE_DATE, M.REMARKS, M.PRIORITY, M.REF_MINUTES_ID, M.AGENDA_ID,
       M.COMPLETION_TYPE, M.STATUS, M.CREATED_ON, M.CREATED_BY, M.LAST_EDITED_ON, M.LAST_EDITED_BY
FROM MEETING_MINUTES M LEFT JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID WHERE M.MEETING_ID = {0} ORDER BY M.MINUTES_ID
--#5@CMeeting.ValidateRejectMinutes GetMinutesDetails GetMinutesAttachments MINUTES_ATTACHMENTS: the attachments of the minutes of meeting {0}
SELECT A.MINUTES_ID, A.OBJECT_ID, A.OBJECT_TYPE, A.ATTACHMENT_TYPE, A.INT_REV_NO, A.VERSION_NO, A.ATTACHMENT_DESCRIPTION, A.CREATED_ON, A.CREATED_BY
FROM MEETING_MINUTES_ATTACHMENTS A JOIN MEETING_MINUTES M ON M.MINUTES_ID = A.MINUTES_ID WHERE M.MEETING_ID = {0} ORDER BY A.MINUTES_ID
--#1@CMeeting.ValidateRejectMinutes GetMinutesDetails GetEscalationResults MINUTES_ESCALATION: the escalations set on the minutes of meeting {0} (as GetMeetingDetails' MINUTES_ESCALATION, MEETING #64)
SELECT E.MINUTES_ESCALATION_ID, E.MINUTES_ID, M.MEETING_ID, E.USER_ID, E.DURATION, E.CREATED_USER_ID, E.CREATED_ON
FROM MEETING_MINUTES_ESCALATION E JOIN MEETING_MINUTES M ON M.MINUTES_ID = E.MINUTES_ID WHERE M.MEETING_ID = {0} ORDER BY E.MINUTES_ID, E.MINUTES_ESCALATION_ID
--#30003@CMeeting.ValidateRejectMinutes GetMinutesDetails GetItemComments MINUTES_COMMENTS: the comments on the minutes of meeting {0}, oldest first
SELECT C.COMMENT_ID, C.MINUTES_ID, C.COMMENTS, C.OPERATION_TYPE, C.USER_ID, C.COMMENTED_ON
FROM MEETING_MINUTES_COMMENTS C JOIN MEETING_MINUTES M ON M.MINUTES_ID = C.MINUTES_ID WHERE M.MEETING_ID = {0} ORDER BY C.COMMENT_ID
--#3@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting: the users of meeting {0} as stored (the caller keeps LOGIN_NAME, USER_TYPE, CREATED_BY, STATUS)
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE, CREATED_BY, STATUS FROM MEETING_USERS WHERE MEETING_ID = {0} ORDER BY USER_TYPE, LOGIN_NAME
--#14@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting: the status of meeting {0} (the caller keeps STATUS and refuses, 107, a Completed, Cancelled or Closed meeting), read when no user of type 2 is left
SELECT MEETING_ID, STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#55@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting: the external users of meeting {0} as stored (EXTERNAL_EMAIL_ID, USER_TYPE), as GetMeetingDetails' #55
SELECT MEETING_ID, EXTERNAL_EMAIL_ID, USER_TYPE FROM MEETING_EXT_USERS WHERE MEETING_ID = {0}
--#5@CMeeting.ProcessMomEscalation ProcessMomEscalation TriggerMeetingMomMailToEscalationPreference: the escalations of meeting {1} to user {2} take the set statement {0} (MINUTES_ESCALATION_STATUS 1 once mailed)
UPDATE MEETING_MINUTES_ESCALATION SET {0} WHERE MEETING_ID = {1} AND USER_ID = {2}
--#1@CMeeting.UpdateMeeting UpdateMeeting DELETE_MEETING_AGENDA: removes the agenda item {0}
DELETE FROM MEETING_AGENDA WHERE AGENDA_ID = {0}
--#8@CMeeting.UpdateMeeting UpdateMeeting UPDATE_MEETING_AGENDA: the set statement {0} (description, serial number) on the agenda item {1}
UPDATE MEETING_AGENDA SET {0} WHERE AGENDA_ID = {1}
--#3@CMeeting.UpdateMeeting UpdateMeeting DELETE_MEETING_DELIVERABLES: removes the deliverable {1} of object type {2} from meeting {0}
DELETE FROM MEETING_DELIVERABLES WHERE MEETING_ID = {0} AND OBJECT_ID = {1} AND OBJECT_TYPE = {2}
--#17@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting: the deliverables of meeting {0} as stored (the caller keeps OBJECT_ID, OBJECT_TYPE), as GetMeetingDetails' #17
SELECT MEETING_ID, OBJECT_ID, OBJECT_TYPE, OBJECT_REV_NO, REMARKS FROM MEETING_DELIVERABLES WHERE MEETING_ID = {0} ORDER BY OBJECT_TYPE, OBJECT_ID
--#58@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting: the agenda of meeting {0} as stored (AGENDA_ID, SL_NO, DESCRIPTION), as GetMeetingDetails' #58
SELECT AGENDA_ID, MEETING_ID, SL_NO, DESCRIPTION, STATUS, MINUTES_ID FROM MEETING_AGENDA WHERE MEETING_ID = {0} ORDER BY SL_NO, AGENDA_ID
--#74@CMeeting.ValidateCreateMinutes ValidateCreateMinutes: the minutes {0} referred to by new minutes, with their meeting and its reference number
SELECT M.MINUTES_ID, M.MEETING_ID, H.MEETING_REF_NO FROM MEETING_MINUTES M JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID WHERE M.MINUTES_ID = {0}
--#17@CMeeting.GetMeetingDetailsForExternalResource GetMeetingDetailsForExternalResource MEETING_DELIVARABLES: the deliverables of meeting {0}, GetMeetingDetails' text
#17@CMeeting.GetMeetingDetails
--#20@CMeeting.GetMeetingDetailsForExternalResource GetMeetingDetailsForExternalResource MINUTES_ACTIONIEE: the actionees of the minutes of meeting {0}, GetMeetingDetails' text
#20@CMeeting.GetMeetingDetails
--#21@CMeeting.GetMeetingDetailsForExternalResource GetMeetingDetailsForExternalResource MINUTES_NON_INVITEE: the users outside meeting {0} who see its minutes, GetMeetingDetails' text
#21@CMeeting.GetMeetingDetails
--#55@CMeeting.GetMeetingDetailsForExternalResource GetMeetingDetailsForExternalResource MEETING_EXT_USERS: the external users of meeting {0}, GetMeetingDetails' text
#55@CMeeting.GetMeetingDetails
--#58@CMeeting.GetMeetingDetailsForExternalResource GetMeetingDetailsForExternalResource MEETING_AGENDA: the agenda of meeting {0} in its order, GetMeetingDetails' text
#58@CMeeting.GetMeetingDetails
--#64@CMeeting.GetMeetingDetailsForExternalResource GetMeetingDetailsForExternalResource MINUTES_ESCALATION: the escalations set on the minutes of meeting {0}, GetMeetingDetails' text
#64@CMeeting.GetMeetingDetails
--#10@CMeeting.ManageMinutesAttachment GetMinutesDetailsForExternalResource MINUTES_DETAILS: the minutes of meeting {0} that the external resource {1} (its address, the guest session's id) is an actionee of
SELECT M.MINUTES_ID, M.MEETING_ID, H.MEETING_REF_NO, M.TITLE, M.DESCRIPTION, M.DUE_DATE, M.REMARKS, M.PRIORITY, M.REF_MINUTES_ID, M.AGENDA_ID,
       M.COMPLETION_TYPE, M.STATUS, M.CREATED_ON, M.CREATED_BY, M.LAST_EDITED_ON, M.LAST_EDITED_BY
FROM MEETING_MINUTES M LEFT JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID
WHERE M.MEETING_ID = {0} AND EXISTS (SELECT 1 FROM MEETING_MINUTES_ACTIONEE A WHERE A.MINUTES_ID = M.MINUTES_ID AND upper(A.ACTIONEE) = upper('{1}')) ORDER BY M.MINUTES_ID
--#8@CMeeting.ManageMinutesAttachment GetMinutesDetailsForExternalResource MINUTES_ATTACHMENTS: the attachments of the minutes of meeting {0} that the external resource {1} is an actionee of
SELECT T.MINUTES_ID, T.OBJECT_ID, T.OBJECT_TYPE, T.ATTACHMENT_TYPE, T.INT_REV_NO, T.VERSION_NO, T.ATTACHMENT_DESCRIPTION, T.CREATED_ON, T.CREATED_BY
FROM MEETING_MINUTES_ATTACHMENTS T JOIN MEETING_MINUTES_ACTIONEE A ON A.MINUTES_ID = T.MINUTES_ID
WHERE A.MEETING_ID = {0} AND upper(A.ACTIONEE) = upper('{1}') ORDER BY T.MINUTES_ID
--#9@CMeeting.ManageMinutesAttachment GetMinutesDetailsForExternalResource MINUTES_COMMENTS: the comments on the minutes of meeting {0} that the external resource {1} is an actionee of, oldest first
SELECT C.COMMENT_ID, C.MINUTES_ID, C.COMMENTS, C.OPERATION_TYPE, C.USER_ID, C.COMMENTED_ON
FROM MEETING_MINUTES_COMMENTS C JOIN MEETING_MINUTES_ACTIONEE A ON A.MINUTES_ID = C.MINUTES_ID
WHERE A.MEETING_ID = {0} AND upper(A.ACTIONEE) = upper('{1}') ORDER BY C.COMMENT_ID
--#8@CMeeting.GetMeetingDetailsForExternalResource GetMinuteDetailsForExternalResource MINUTES_DETAILS: the minute {0} with its meeting, GetMinutesDetails' text
#3001
--#93@CMeeting.GetMeetingDetailsForExternalResource GetMinuteDetailsForExternalResource MINUTES_ACTIONIEE: the actionees of minute {0}, GetMinutesDetails' text
#3002
--#37@CMeeting.GetMeetingDetailsForExternalResource GetMinuteDetailsForExternalResource MINUTES_NON_INVITEE: the users outside the meeting who see minute {0}, GetMinutesDetails' text
#3003
--#38@CMeeting.GetMeetingDetailsForExternalResource GetMinuteDetailsForExternalResource MINUTES_ATTACHMENTS: the attachments of minute {0}, GetMinutesDetails' text
#3004
--#68@CMeeting.GetMeetingDetailsForExternalResource GetMinuteDetailsForExternalResource MINUTES_COMMENTS: the comments on minute {0}, oldest first, GetMinutesDetails' text
#3005
--#1@CMeeting.ManageMinutesAttachment ManageMinutesAttachment DELETE_MINUTES_ATTACHMENT_RELATIONSHIP: removes the item {1} of object type {2} from minute {0}
DELETE FROM MEETING_MINUTES_ATTACHMENTS WHERE MINUTES_ID = {0} AND OBJECT_ID = '{1}' AND OBJECT_TYPE = '{2}'
--#77@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting, access type 2: the actionees (ActioneeType.SU 2) of the minutes of meeting {0} who are not users of it (any row refused, 95, as CMeeting.ValidateCreateMinutes refuses such an actionee)
SELECT A.MINUTES_ID, A.ACTIONEE FROM MEETING_MINUTES_ACTIONEE A JOIN MEETING_MINUTES M ON M.MINUTES_ID = A.MINUTES_ID
WHERE M.MEETING_ID = {0} AND A.ACTIONEE_TYPE = 2 AND NOT EXISTS (SELECT 1 FROM MEETING_USERS U WHERE U.MEETING_ID = M.MEETING_ID AND upper(U.LOGIN_NAME) = upper(A.ACTIONEE))
--#78@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting, access type 2: the non-invitees of the minutes of meeting {0} who are not users of it (any row refused, 183, as CMeeting.ValidateCreateMinutes refuses such a non-invitee)
SELECT N.MINUTES_ID, N.LOGIN_NAME FROM MEETING_MINUTES_NON_INVITEE N JOIN MEETING_MINUTES M ON M.MINUTES_ID = N.MINUTES_ID
WHERE M.MEETING_ID = {0} AND NOT EXISTS (SELECT 1 FROM MEETING_USERS U WHERE U.MEETING_ID = M.MEETING_ID AND upper(U.LOGIN_NAME) = upper(N.LOGIN_NAME))
--#65@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting, access type 3: the actionees of the minutes of meeting {0} who are not users of it (any row refused, 147), #77's text
#77@CMeeting.ValidateUpdateMeeting
--#76@CMeeting.ValidateUpdateMeeting ValidateUpdateMeeting, access type 3: the non-invitees of the minutes of meeting {0} who are not users of it (any row refused, 176), #78's text
#78@CMeeting.ValidateUpdateMeeting
--#4@CMeeting.GetMeetingDetails RemoveMeeting: the files attached to meeting {0} (the caller keeps FILE_ID and deletes each file once the meeting's rows are gone)
SELECT MEETING_ID, FILE_ID FROM MEETING_ATTACHMENTS WHERE MEETING_ID = {0} ORDER BY FILE_ID
--#22@CMeeting.GetMeetingDetails RemoveMeeting: the files attached to the minutes of meeting {0} (FILE_ID): a minute's attachments are documents (0) and action items (1), an item of another type is a registered file
SELECT F.FILE_ID FROM MEETING_MINUTES_ATTACHMENTS A JOIN FILE_INDEX F ON F.FILE_ID::varchar = A.OBJECT_ID WHERE A.MEETING_ID = {0} AND A.OBJECT_TYPE NOT IN ('0', '1')
--#2004@CMeeting.GetMeetingDetails RemoveMeeting: removes the comments on the minutes of meeting {0}
DELETE FROM MEETING_MINUTES_COMMENTS WHERE MINUTES_ID IN (SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0})
--#2005@CMeeting.GetMeetingDetails RemoveMeeting: removes the escalations of the minutes of meeting {0}
DELETE FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ID IN (SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0})
--#2006@CMeeting.GetMeetingDetails RemoveMeeting: removes the attachments of the minutes of meeting {0}
DELETE FROM MEETING_MINUTES_ATTACHMENTS WHERE MINUTES_ID IN (SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0})
--#2007@CMeeting.GetMeetingDetails RemoveMeeting: removes the non-invitees of the minutes of meeting {0}
DELETE FROM MEETING_MINUTES_NON_INVITEE WHERE MINUTES_ID IN (SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0})
--#2008@CMeeting.GetMeetingDetails RemoveMeeting: removes the actionees of the minutes of meeting {0}
DELETE FROM MEETING_MINUTES_ACTIONEE WHERE MINUTES_ID IN (SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0})
--#2009@CMeeting.GetMeetingDetails RemoveMeeting: removes the status history of the minutes of meeting {0}
DELETE FROM MEETING_MINUTES_STATUS_HISTORY WHERE MINUTES_ID IN (SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0})
--#2010@CMeeting.GetMeetingDetails RemoveMeeting: removes the minutes of meeting {0}
DELETE FROM MEETING_MINUTES WHERE MEETING_ID = {0}
--#2019@CMeeting.GetMeetingDetails RemoveMeeting: removes the agenda of meeting {0}
DELETE FROM MEETING_AGENDA WHERE MEETING_ID = {0}
--#2022@CMeeting.GetMeetingDetails RemoveMeeting: removes the deliverables of meeting {0}
DELETE FROM MEETING_DELIVERABLES WHERE MEETING_ID = {0}
--#2011@CMeeting.GetMeetingDetails RemoveMeeting: removes the users of meeting {0}, its external users and the document types given to its invitees
WITH D AS (DELETE FROM MEETING_INVITEE_DOCUMENT_TYPES WHERE MEETING_ID = {0}), E AS (DELETE FROM MEETING_EXT_USERS WHERE MEETING_ID = {0})
DELETE FROM MEETING_USERS WHERE MEETING_ID = {0}
--#2026@CMeeting.GetMeetingDetails RemoveMeeting: removes meeting {0} with the rows of its attached files (the files themselves are deleted after, from #4)
WITH A AS (DELETE FROM MEETING_ATTACHMENTS WHERE MEETING_ID = {0}) DELETE FROM MEETING_HEADER WHERE MEETING_ID = {0}
--#9201@CProjects.GetSchemaManageTimesheetActivity ValidateManageMeetingBoard (GET_COUNT_MOM_BOARD_BY_CODES): how many of the board codes {0} (quoted, comma separated) name a board (not blank); the caller refuses the add when fewer than its distinct codes do. Boards are a project's own codes (ORDER_MOM_BOARD, which this add writes; no table lists boards apart from it), so a code is not sought there: a new code would never be found
SELECT COUNT(DISTINCT C) AS COUNT FROM unnest(ARRAY[{0}]::varchar[]) C WHERE trim(C) <> ''
