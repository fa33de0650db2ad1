--#2 UpdateSnagGroup: snag group {0} as SNAG_GROUP_HDR keeps it (ORDER_ID, GROUP_NAME)
SELECT * FROM SNAG_GROUP_HDR WHERE SNAG_GROUP_ID = {0}
--#1001 UpdateSnagGroup: sets {0} (a SET list: name, area, origin, approver, specialisation, vendor, who and when) on snag group {1}
UPDATE SNAG_GROUP_HDR SET {0} WHERE SNAG_GROUP_ID = {1}
--#2001 UpdateSnagGroup: adds a resolving user ({1} user id) to snag group {0}, as CreateSnagGroup writes them
INSERT INTO SNAG_GROUP_RESOLVE_USERS (SNAG_GROUP_ID, USER_ID) VALUES ({0}, {1})
--#2002 UpdateSnagGroup: adds a notified user ({1} user id) to snag group {0}, as CreateSnagGroup writes them
INSERT INTO SNAG_GROUP_NOTIFICATION_USERS (SNAG_GROUP_ID, USER_ID) VALUES ({0}, {1})
--#2003 UpdateSnagGroup: adds a closing user ({1} user id) to snag group {0}, as CreateSnagGroup writes them
INSERT INTO SNAG_GROUP_CLOSURE_USERS (SNAG_GROUP_ID, USER_ID) VALUES ({0}, {1})
