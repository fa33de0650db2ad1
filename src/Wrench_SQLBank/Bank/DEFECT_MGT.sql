--#7 (CDefectManagement.ValidateUpdateSnag): the stored snag {0} (status, creator, approver, order)
SELECT * FROM SNAG_HDR WHERE SNAG_ID = {0}
--#91@CDefectManagement.ValidateUpdateSnag ValidateUpdateSnag: how many of the resolve users {0} (ids) being added are resolve users of snag {1} already
SELECT COUNT(*) AS COUNT FROM SNAG_RESOLVE_USERS WHERE USER_ID IN ({0}) AND SNAG_ID = {1}
--#92@CDefectManagement.ValidateUpdateSnag ValidateUpdateSnag: how many of the notification users {0} (ids) being added are notification users of snag {1} already
SELECT COUNT(*) AS COUNT FROM SNAG_NOTIFICATION_USERS WHERE USER_ID IN ({0}) AND SNAG_ID = {1}
--#93@CDefectManagement.ValidateUpdateSnag ValidateUpdateSnag: how many of the closure users {0} (ids) being added are closure users of snag {1} already
SELECT COUNT(*) AS COUNT FROM SNAG_CLOSURE_USERS WHERE USER_ID IN ({0}) AND SNAG_ID = {1}
--#94@CDefectManagement.ValidateUpdateSnag ValidateUpdateSnag: how many of the documents {0} (IDOC_ID) being added are linked with snag {1} already
SELECT COUNT(*) AS COUNT FROM SNAG_DOCS WHERE IDOC_ID IN ({0}) AND SNAG_ID = {1}
--#84 (CDefectManagement.ValidateUpdateIssueGroup): how many of the resolve users {0} (ids) being added are resolve users of issue group {1} already
SELECT COUNT(*) AS COUNT FROM ISSUE_GROUP_RESOLVE_USERS WHERE USER_ID IN ({0}) AND ISSUE_GROUP_ID = {1}
--#85 (CDefectManagement.ValidateUpdateIssueGroup): how many of the notification users {0} (ids) being added are notification users of issue group {1} already
SELECT COUNT(*) AS COUNT FROM ISSUE_GROUP_NOTIFICATION_USERS WHERE USER_ID IN ({0}) AND ISSUE_GROUP_ID = {1}
--#86 (CDefectManagement.ValidateUpdateIssueGroup): how many of the closure users {0} (ids) being added are closure users of issue group {1} already
SELECT COUNT(*) AS COUNT FROM ISSUE_GROUP_CLOSURE_USERS WHERE USER_ID IN ({0}) AND ISSUE_GROUP_ID = {1}
