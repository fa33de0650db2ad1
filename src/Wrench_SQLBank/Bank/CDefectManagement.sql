--#2 UpdateSnagGroup: snag group {0} as SNAG_GROUP_HDR keeps it (ORDER_ID, GROUP_NAME)
SELECT * FROM SNAG_GROUP_HDR WHERE SNAG_GROUP_ID = {0}
--#1001 UpdateSnagGroup: sets {0} (a SET list: name, area, origin, approver, specialisation, vendor, who and when) on snag group {1}
UPDATE SNAG_GROUP_HDR SET {0} WHERE SNAG_GROUP_ID = {1}
