--#1035 takes the next {2} ids of counter column {1} of table {0}; returns the counter after the take
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#5 the team of a project ({0} ORDER_ID)
SELECT ORDER_ID, LOGIN_NAME, EDIT_WBS, EDIT_PROJECT, TIMESHEET_LEVEL_ID FROM ORDER_RESOURCES WHERE ORDER_ID = {0}
--#1 the project record ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#30088 TM_GUEST_USER_GROUPS: the personal folders published to the user groups of the guest user, which a new user group is given too
SELECT DISTINCT P.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISH P INNER JOIN USERS_IN_GROUP G ON G.GROUP_CODE = P.OBJECT_ID AND P.OBJECT_TYPE = 1
INNER JOIN SYS_CONFIG S ON upper(G.LOGIN_NAME) = upper(S.GUEST_USER_LOGIN_NAME)
--#1@CPersonalFolder.35 GetProjectFromProjectID: the descriptions of projects ({0}: 5,7,9) a personal folder is published to or withdrawn from, for its log
SELECT ORDER_ID, ORDER_DESCRIPTION FROM ORDER_MASTER WHERE ORDER_ID IN ({0})
--#4@CProjects.115 ValidateManageTimeSheetBookingCode (Select_ORDER_TIMELOG_BOOKINGCODE): the codes {1} project {0} already has, but for those being removed ({2})
SELECT BOOKING_CODE_ID, BOOKING_CODE FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = {0} AND BOOKING_CODE IN ({1}) AND BOOKING_CODE_ID NOT IN ({2})
--#5@CProjects.115 ValidateManageTimeSheetBookingCode (Select_ORDER_TIMELOG_BOOKINGCODE_Update): the booking codes of project {0}
SELECT BOOKING_CODE_ID, BOOKING_CODE FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = {0}
--#6@CProjects.115 ManageTimeSheetBookingCode (Update_ORDER_TIMELOG_BOOKINGCODE): sets {0} on booking code {2} of project {1}
UPDATE ORDER_TIMELOG_BOOKINGCODE SET {0} WHERE ORDER_ID = {1} AND BOOKING_CODE_ID = {2}
--#7@CProjects.115 ManageTimeSheetBookingCode (Update_ORDER_TIMESHEET_BOOKINGCODE): the time logs on the booking codes {0} being removed lose them
UPDATE TSHT_TIME_LOGS SET BOOKING_CODE_ID = NULL WHERE BOOKING_CODE_ID IN ({0})
--#8@CProjects.115 ManageTimeSheetBookingCode (Update_ORDER_TIMESHEET_BOOKINGCODE_ADDL_WORK_DETAILS): the activities and roles linked to the booking codes {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL WHERE BOOKING_CODE_ORIGIN_ID IN (SELECT BOOKING_CODE_ORIGIN_ID FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN WHERE BOOKING_CODE_ID IN ({0}));
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL WHERE BOOKING_CODE_ORIGIN_ID IN (SELECT BOOKING_CODE_ORIGIN_ID FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN WHERE BOOKING_CODE_ID IN ({0}))
--#9@CProjects.115 ManageTimeSheetBookingCode (Update_ORDER_TIMESHEET_BOOKINGCODE_DETAIL): removes the booking codes {1} of project {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = {0} AND BOOKING_CODE_ID IN ({1})
--#10@CProjects.115 ManageTimeSheetBookingCode (Update_ORDER_TIMESHEET_BOOKINGCODE_MAP): the disciplines linked to the booking codes {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN WHERE BOOKING_CODE_ID IN ({0})
--#12@CProjects.115 ValidateManageTimeSheetBookingCode (validchargeable): of the booking codes {0}, those time logs are booked on
SELECT B.BOOKING_CODE_ID, B.BOOKING_CODE FROM ORDER_TIMELOG_BOOKINGCODE B WHERE B.BOOKING_CODE_ID IN ({0})
    AND EXISTS (SELECT 1 FROM TSHT_TIME_LOGS T WHERE T.BOOKING_CODE_ID = B.BOOKING_CODE_ID)
--#2 STR_ORDER_SQL_1001: changes a project (order) row ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#30031 STR_ORDER_SQL_001: the project record ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
