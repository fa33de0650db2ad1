--#2065 ManageAddressBook: removes an address ({2}) from the address book of an object ({0} type, {1} id)
DELETE FROM EMAIL_ADDRESS_BOOK_MST WHERE OBJECT_TYPE = {0} AND OBJECT_ID = '{1}' AND upper(EMAIL_ADDRESS) = upper('{2}')
--#2056 ManageAddressBook: removes address book entry {0}
DELETE FROM EMAIL_ADDRESS_BOOK_MST WHERE EMAIL_ADDRESS_ID = {0}
--#1026 ManageAddressBook: sets ({0} the SET list) address book entry {1}
UPDATE EMAIL_ADDRESS_BOOK_MST SET {0} WHERE EMAIL_ADDRESS_ID = {1}
--#13@CProjects.95 the time sheet settings (IS_PROJECT_MANDATORY, BLOCK_OLD_TIMELOG_DAYS, DISALLOW_NORMAL_HOLIDAY_TIMELOG, DISALLOW_OVERTIME_HOLIDAY_TIMELOG are kept)
SELECT * FROM CONFIG_TIMESHEET
--#47@CProjects.95 the status of a day in a calendar ({0} CALENDAR_ID, {1} the day as yyyy/MM/dd; DAY_STATUS is read, 0 a holiday)
SELECT CALENDAR_ID, CALENDAR_DATE, DAY_STATUS FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0} AND CALENDAR_DATE = to_date('{1}', 'YYYY/MM/DD')
