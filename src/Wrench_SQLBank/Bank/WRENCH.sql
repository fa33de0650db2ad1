--#2066@CProjects.68 ManageTimesheetActivity: removes activity {0} from the time-log activities of project {1}
DELETE FROM ORDER_TIMELOG_ACTIVITY WHERE ACTIVITY_ID = {0} AND ORDER_ID = {1}
