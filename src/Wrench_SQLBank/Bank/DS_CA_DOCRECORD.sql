--#2002 DeleteView: the key values of the criteria of view {0}
DELETE FROM VIEW_CRITERIA_KEY_VALUES WHERE VIEW_CRITERIA_ID IN (SELECT VIEW_CRITERIA_ID FROM VIEW_CRITERIA WHERE VIEW_ID = {0})
--#2003 DeleteView: the criteria of view {0}
DELETE FROM VIEW_CRITERIA WHERE VIEW_ID = {0}
--#2055 DeleteView: the users' defaults of view {0}
DELETE FROM VIEW_USER_DEFAULTS WHERE VIEW_ID = {0}
--#2090 DeleteView: who sees view {0}
DELETE FROM VIEW_USER_VISIBILITY WHERE VIEW_ID = {0}
--#2091 DeleteView: the user groups view {0} is published to
DELETE FROM VIEW_PUBLISH WHERE VIEW_ID = {0} AND GROUP_CODE IS NOT NULL
--#2004 DeleteView: view {0}
DELETE FROM VIEW_HEADER WHERE VIEW_ID = {0}
--#2089 DeleteView: the objects (folders) view {0} is published on
DELETE FROM VIEW_PUBLISH WHERE VIEW_ID = {0}
