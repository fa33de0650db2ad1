--#2 GetQuery_to_Get_Restrict_Info: whether time logs are held to the calendar hours
SELECT RESTRICT_TL_MORE_THAN_CALENDER_HRS, RESTRICT_TL_LESS_THAN_CALENDER_HRS FROM CONFIG_TIMESHEET
