--#2 GetMasterDataMST: the record of a master engine table ({0}) before its update or removal, {1} the key condition
SELECT * FROM {0} WHERE {1}
--#4 GetORIGINMasterDataMST: origin {0} before its update
SELECT ORIGIN_ID, ORIGIN_NAME, ORIGIN, ORIGIN_STR, ORIGIN_TYPE, ORIGIN_CODE, ADDR1, ADDR2, ADDR3, CITY, PHONE, MOBILE, FAX, EMAIL, ADDL_CONTACT_DETAILS,
    DOC_ORIGIN, USED_IN_DOCCAT, MAXIMUM_ALLOWED_FILE_SIZE, DEFAULT_USER_ID FROM ORIGIN WHERE ORIGIN_ID = {0}
--#3 GetNGenBlockMasterDataMST: number block {0} before its update
SELECT BLOCK_ID, BLOCK_CODE, BLOCK_DESC, BLOCK_TYPE, LENGTH, DATA_TYPE, DEFAULT_VALUE, QUERY, DATE_FORMAT, DISPLAY_ORDER FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}
--#1 GetActivityMasterDataMST: activity {0} before its update
SELECT ACTIVITY_ID, ACTIVITY_CODE, ACTIVITY_DESCRIPTION, IS_ACTIVE FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID = {0}
--#130 ValidateUpdateCalendarMaster: calendar {0}
SELECT CALENDAR_ID, CALENDAR_NAME, HOURS_DAY, HOURS_WEEK, HOURS_MONTH, WEEK_STARTS_ON, WEEK_TYPE FROM CALENDAR_MASTER WHERE CALENDAR_ID = {0}
--#207 ValidateUpdateCalendarMaster: the holidays of calendar {0}
SELECT HOLIDAY_ID, DATE AS HOLIDAY_DATE, DESCRIPTION FROM HOLIDAY_CALENDER WHERE CALENDAR_ID = {0}
--#7 GetMasterOldData: the stored row of a user group before a change ({0}{1}: "=" and the group code; {2} further AND conditions)
SELECT * FROM USER_GROUP_MSTR WHERE GROUP_CODE {0} {1} {2}
--#8 GetMasterOldData: the stored row of a user before a change ({0} user id)
SELECT * FROM USER_MSTR WHERE USER_ID = {0}
