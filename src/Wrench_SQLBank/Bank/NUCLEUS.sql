--#4 ForecastDistribution(DataSet): task {0} with its distribution interval and forecast dates (TASK_DETAILS; BETA_INTERVAL, FORECAST_START_DATE and FORECAST_DISTRIBUTE_FROM are read)
SELECT TASK_ID, BETA_INTERVAL, FORECAST_START_DATE, FORECAST_FINISH_DATE, FORECAST_DISTRIBUTE_FROM, FORECAST_QUANTITY, BUDGETED_QUANTITY FROM WBS_DETAILS WHERE TASK_ID = {0}
--#179 ForecastDistribution(DataSet): the task rules of task {0} with their plan, forecast and actual finish and values (RULE_DETAILS)
SELECT RULE_ID, RULE_DESCRIPTION, SL_NO, PLAN_FINISH_DATE, PLANNED_VALUE, FORECAST_FINISH_DATE, FORECASTED_VALUE, ACT_FINISH_DATE, ACTUAL_VALUE FROM WBS_TASK_RULES WHERE TASK_ID = {0} ORDER BY SL_NO
--#388 ForecastDistribution(DataSet): the actual values the achieved task rules of task {0} had before their last update, with their actual finish
SELECT RULE_ID, ACT_FINISH_DATE, PREVIOUS_ACTUAL_VALUE AS ACTUAL_VALUE FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND ACT_FINISH_DATE IS NOT NULL AND PREVIOUS_ACTUAL_VALUE IS NOT NULL
--#3013 ForecastDistribution(DataSet): the lock update of task {0}, first in the transaction, so the task row stays locked while its rules are redistributed
UPDATE WBS_DETAILS SET TASK_ID = TASK_ID WHERE TASK_ID = {0}
--#180 ForecastDistribution(DataSet): the rules of task {0} still to be achieved whose plan (else forecast) finish is not before the anchor date {1} (yyyy/MM/dd HH:mm:ss), in order, to take the new forecast
SELECT RULE_ID, RULE_DESCRIPTION, SL_NO FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND ACT_FINISH_DATE IS NULL AND coalesce(PLAN_FINISH_DATE, FORECAST_FINISH_DATE, '{1}'::timestamp) >= '{1}'::timestamp ORDER BY SL_NO
--#181 ForecastDistribution(DataSet): the highest serial number of the rules of task {0} (new rules are numbered after it)
SELECT max(SL_NO) AS SL_NO FROM WBS_TASK_RULES WHERE TASK_ID = {0}
