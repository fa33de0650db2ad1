--#7 GetMasterOldData: the stored row of a user group before a change ({0}{1}: "=" and the group code; {2} further AND conditions)
SELECT * FROM USER_GROUP_MSTR WHERE GROUP_CODE {0} {1} {2}
--#8 GetMasterOldData: the stored row of a user before a change ({0} user id)
SELECT * FROM USER_MSTR WHERE USER_ID = {0}
