--#9201@CProjects.67 ValidateManageTimesheetActivity (GET_COUNT_ACTIVITY): how many of the activities {0} exist
SELECT COUNT(*) AS COUNT FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID IN ({0})
