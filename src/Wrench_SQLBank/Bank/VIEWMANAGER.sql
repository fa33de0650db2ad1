--#6 the saved views {0} (ids, comma separated) with their module, object type and usage
SELECT VIEW_ID, MODULE, OBJECT_TYPE, USAGE FROM VIEW_HEADER WHERE VIEW_ID IN ({0})
--#2008 ManageViewVisibility: the views a user ({0} login name) chose to see for an object ({1} the condition on OBJECT_ID) are forgotten
DELETE FROM VIEW_USER_VISIBILITY WHERE upper(LOGIN_NAME) = upper('{0}') AND OBJECT_ID {1}
--#2011 ManageViewVisibility: as #2008, for the views of one accessibility ({2}) only
DELETE FROM VIEW_USER_VISIBILITY WHERE upper(LOGIN_NAME) = upper('{0}') AND OBJECT_ID {1} AND VIEW_ID IN (SELECT VIEW_ID FROM VIEW_HEADER WHERE ACCESSIBILITY = {2})
