--#1 xSNGCheckIfAnyOtherUserActiveOnSnagGroup (CDefectManagement.ValidateUpdateSnagGroup): COUNT of the resolve users {0} (ids) that another snag group than {1} has
SELECT COUNT(*) AS "COUNT" FROM SNAG_GROUP_RESOLVE_USERS WHERE USER_ID IN ({0}) AND SNAG_GROUP_ID <> {1}
--#2 xSNGCheckIfAnyOtherUserActiveOnSnagGroupClosure: COUNT of the closure users {0} (ids) that another snag group than {1} has
SELECT COUNT(*) AS "COUNT" FROM SNAG_GROUP_CLOSURE_USERS WHERE USER_ID IN ({0}) AND SNAG_GROUP_ID <> {1}
--#3 xSNGCheckIfAnyOtherUserActiveOnSnagGroupNoti: COUNT of the notification users {0} (ids) that another snag group than {1} has
SELECT COUNT(*) AS "COUNT" FROM SNAG_GROUP_NOTIFICATION_USERS WHERE USER_ID IN ({0}) AND SNAG_GROUP_ID <> {1}
