--#2 Release (GET_LCS_DETAILS_BY_LCS_CODE): lifecycle status {0} with its revision series and whether it restricts overriding revisions on a transmittal, narrowed by the caller to the fields it reads
SELECT * FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_CODE = '{0}'
