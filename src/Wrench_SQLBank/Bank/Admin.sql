--#2065 ManageAddressBook: removes an address ({2}) from the address book of an object ({0} type, {1} id)
DELETE FROM EMAIL_ADDRESS_BOOK_MST WHERE OBJECT_TYPE = {0} AND OBJECT_ID = '{1}' AND upper(EMAIL_ADDRESS) = upper('{2}')
--#2056 ManageAddressBook: removes address book entry {0}
DELETE FROM EMAIL_ADDRESS_BOOK_MST WHERE EMAIL_ADDRESS_ID = {0}
--#205@CUtility.ManageAddressBook GetAddressBookDetails: the address book of an object ({0} type, {1} id: a user's is kept under his login id, as ManageAddressBook writes it)
SELECT EMAIL_ADDRESS_ID, OBJECT_TYPE, OBJECT_ID, OBJECT_SUB_TYPE, EMAIL_NAME, EMAIL_ADDRESS, DESIGNATION, COMPANY, PHONE, SHOW_IN_AUTOSUGGEST
FROM EMAIL_ADDRESS_BOOK_MST WHERE OBJECT_TYPE = {0} AND OBJECT_ID = '{1}' ORDER BY EMAIL_ADDRESS
--#1026 ManageAddressBook: sets ({0} the SET list) address book entry {1}
UPDATE EMAIL_ADDRESS_BOOK_MST SET {0} WHERE EMAIL_ADDRESS_ID = {1}
--#44 ValidateUpdateCustomUIView: the custom property fields (characteristics) of object type {0} with their list type
SELECT CHAR_ID, LOV_TYPE FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID IN (SELECT CC.CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR CC
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0})
--#13@CProjects.ValidateManageRoleActualDuration the time sheet settings (IS_PROJECT_MANDATORY, BLOCK_OLD_TIMELOG_DAYS, DISALLOW_NORMAL_HOLIDAY_TIMELOG, DISALLOW_OVERTIME_HOLIDAY_TIMELOG are kept)
SELECT * FROM CONFIG_TIMESHEET
--#47@CProjects.ValidateManageRoleActualDuration the status of a day in a calendar ({0} CALENDAR_ID, {1} the day as yyyy/MM/dd; DAY_STATUS is read, 0 a holiday)
SELECT CALENDAR_ID, CALENDAR_DATE, DAY_STATUS FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0} AND CALENDAR_DATE = to_date('{1}', 'YYYY/MM/DD')
--#242 ValidateManageLiveCommentSessionResources: the users that exist, one row each ({0} USER_IDs, comma separated)
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#5401 SubmitBid (GetUserDetails): user {0} (by login name) with its latest sign-in (LOGIN_ID 0 when it has none)
SELECT U.USER_ID, U.LOGIN_NAME, U.USER_NAME, coalesce((SELECT max(L.LOGIN_ID) FROM LOGIN_DETAILS L WHERE L.LOGIN_NAME = U.LOGIN_NAME), 0) AS LOGIN_ID FROM USER_MSTR U WHERE U.LOGIN_NAME = '{0}'
--#87 ValidateUpdateMinutes UserIds: the users whose login is one of {0} (quoted names), whatever their case
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE upper(LOGIN_NAME) IN (SELECT upper(N) FROM unnest(ARRAY[{0}]::varchar[]) AS N)
--#3 ContentSearch (GET_SERVER_VAULT_PATH): the type and vault path of server {0}
SELECT SERVER_TYPE, SERVER_VAULT_PATH FROM SERVER_MST WHERE SERVER_ID = {0}
--#105 ValidateUpdateMinutes escalationUserIds: the users among the ids {0} (comma separated) given as a minute's new escalation users
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
