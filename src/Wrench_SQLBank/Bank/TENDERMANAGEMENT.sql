--#20 ValidateManageBidEvaluators (SelectTenderStatusIdFromTender): project, status and category of tender {0} at its latest revision
SELECT T.TENDER_ID, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY, T.INT_REV_NO FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#2033 ManageTenderManagementTeam (UPDATE entry): takes user {1} off the management team of tender {0}
DELETE FROM TENDER_MANAGEMENT_TEAM WHERE TENDER_ID = {0} AND USER_ID = {1}
