--#1@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_ACTIVITY_BY_ID): how many of the activities {0} exist
SELECT COUNT(DISTINCT ACTIVITY_ID) AS COUNT FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID IN ({0})
