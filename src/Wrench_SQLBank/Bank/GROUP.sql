--#1@CPersonalFolder.ManageLog GetGroupFromGroupID: the names of groups ({0}: 5,7,9) a personal folder is published to or withdrawn from, for its log
SELECT GROUP_CODE, GROUP_NAME FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
