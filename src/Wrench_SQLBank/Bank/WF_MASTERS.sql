--#1 CheckDistListGroups: of the group codes {0} (a comma list), those no user group has (as DistributonList #1)
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM NOT IN (SELECT GROUP_CODE FROM USER_GROUP_MSTR)
--#2 CheckDistListUsers: of the user ids {0} (a comma list), those no active user has (as DistributonList #2)
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM NOT IN (SELECT USER_ID FROM USER_MSTR WHERE isnull(IS_DELETED, 0) = 0)
